/*
 * Keeps an ordered list of items with unique keys, together with a sorted, deduplicated selection
 * and an anchor index inside that selection. Inserts are refused when the key is already in the
 * key set. Each call that changes item positions ends in SetSelection, which normalizes the
 * indices and picks the anchor. Moves hand the reordering to ListReorder and then find the anchor
 * again by its key, so the anchor follows the item rather than its old position. The key set and
 * the item list are updated together on every insert, remove and clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenterel.Utils;
namespace Zenterel.App.Ui.ViewModels.RenameList;
/// <summary>
/// Reorderable ordered collection with single-run selection support.
/// </summary>
/// <typeparam name="TKey">Natural key type used for duplicate detection and anchor retargeting.</typeparam>
/// <typeparam name="TItem">Item type stored in the ordered collection.</typeparam>
internal sealed class OrderedDraft<TKey, TItem> where TKey : notnull {
	private readonly List<TItem> _items;
	private readonly HashSet<TKey> _keys;
	private readonly Func<TItem, TKey> _keyOf;
	/// <summary>
	/// Anchor index: -1 when nothing is selected, otherwise one of SelectedIndices, as chosen by
	/// _ResolveAnchor.
	/// </summary>
	private int _selectedIndex = -1;
	public IReadOnlyList<int> SelectedIndices { get; private set; } = Array.Empty<int>();
	public OrderedDraft(IEnumerable<TItem> items, Func<TItem, TKey> keyOf) {
		ArgumentNullException.ThrowIfNull(items);
		ArgumentNullException.ThrowIfNull(keyOf);
		_keyOf = keyOf;
		_items = items.ToList();
		// Keys are collected from all initial items, and duplicate keys in the input collapse to
		// one entry in the set.
		_keys = new HashSet<TKey>(_items.Select(keyOf));
	}
	public IReadOnlyList<TItem> Items => _items;
	public int SelectedIndex {
		get => _selectedIndex;
		// A negative value clears the selection; an index past the end is filtered out by
		// normalization, leaving an empty selection and anchor -1.
		set => SetSelection(value < 0 ? Array.Empty<int>() : [value], value);
	}
	public void SetSelection(IReadOnlyList<int> indices, int anchorIndex) {
		ArgumentNullException.ThrowIfNull(indices);
		// The anchor is resolved against the normalized list, so an invalid anchor falls back to
		// the highest selected index; e.g. [5,2,2,9] with 6 items and anchor 9 gives [2,5] and
		// anchor 5.
		SelectedIndices = _NormalizeIndices(indices);
		_selectedIndex = _ResolveAnchor(SelectedIndices, anchorIndex);
	}
	public bool Contains(TKey key) => _keys.Contains(key);
	public bool HasItems => _items.Count > 0;
	public bool CanRemove => SelectedIndices.Count > 0;
	public bool CanMoveBlock(int offset) => CanMoveBlock(SelectedIndices, offset);
	public bool CanMoveBlock(IReadOnlyList<int> sourceIndices, int offset) {
		ArgumentNullException.ThrowIfNull(sourceIndices);
		// Only single-step moves are supported, so an offset of 0 or any value besides 1 and -1
		// reports false.
		if(offset is not (1 or -1)) {
			return false;
		}
		var selectedItems = _ItemsAt(sourceIndices);
		return ListReorder.CanMoveSelectedTowardNeighbor(_items, selectedItems, offset);
	}
	public int GetInsertIndexBelow() => GetInsertIndexBelow(SelectedIndices);
	public int GetInsertIndexBelow(IReadOnlyList<int> selectedIndices) {
		ArgumentNullException.ThrowIfNull(selectedIndices);
		var lastSelected = -1;
		foreach(var index in selectedIndices) {
			// Out-of-range entries are skipped and the largest valid index wins; e.g. [1,4,10]
			// with 6 items returns 5, and with no valid index the result is Count, meaning append.
			if(index > lastSelected && index >= 0 && index < _items.Count) {
				lastSelected = index;
			}
		}
		return lastSelected < 0 ? _items.Count : lastSelected + 1;
	}
	public bool TryAdd(TItem item) => TryInsertAt(_items.Count, item);
	public bool TryInsertAt(int index, TItem item) {
		if(!_TryInsertItem(index, item, out var insertedIndex)) {
			return false;
		}
		SetSelection([insertedIndex], insertedIndex);
		return true;
	}
	public int TryInsertMany(int index, IEnumerable<TItem> items) {
		ArgumentNullException.ThrowIfNull(items);
		// The index is clamped once, then advanced only after a successful insert, so the inserted
		// items form one contiguous run ending at lastInsertedIndex; e.g. three items at index 2,
		// the second a duplicate, land at 2 and 3, selecting [2,3] with anchor 3.
		index = Math.Clamp(index, 0, _items.Count);
		var inserted = 0;
		var lastInsertedIndex = -1;
		foreach(var item in items) {
			if(_TryInsertItem(index, item, out var insertedIndex)) {
				inserted++;
				lastInsertedIndex = insertedIndex;
				index = insertedIndex + 1;
			}
		}
		if(inserted > 0) {
			var firstInsertedIndex = lastInsertedIndex - inserted + 1;
			List<int> insertedIndices = [.. Enumerable.Range(firstInsertedIndex, inserted)];
			SetSelection(insertedIndices, lastInsertedIndex);
		}
		return inserted;
	}
	public int TryRemoveAtIndices(IReadOnlyList<int> indices) {
		ArgumentNullException.ThrowIfNull(indices);
		if(indices.Count == 0) {
			return 0;
		}
		var previousAnchor = _selectedIndex;
		var removed = 0;
		// Descending order keeps the remaining lower indices valid as items shift, and Distinct
		// stops a repeated index from removing a neighbour.
		foreach(var index in indices.Distinct().OrderByDescending(i => i)) {
			if(index < 0 || index >= _items.Count) {
				continue;
			}
			_keys.Remove(_keyOf(_items[index]));
			_items.RemoveAt(index);
			removed++;
		}
		if(removed == 0) {
			return 0;
		}
		// The selection collapses to the old anchor position, clamped; e.g. anchor 4 with 3 items
		// left becomes 2, and an empty list or a missing anchor gives -1.
		var newAnchor = _ClampSelectionIndex(previousAnchor, _items.Count);
		SetSelection(newAnchor < 0 ? Array.Empty<int>() : [newAnchor], newAnchor);
		return removed;
	}
	public bool TryMoveBlock(int offset) => TryMoveBlock(SelectedIndices, offset, out _);
	public bool TryMoveBlock(IReadOnlyList<int> sourceIndices, int offset) => TryMoveBlock(sourceIndices, offset, out _);
	public bool TryMoveBlock(IReadOnlyList<int> sourceIndices, int offset, out IReadOnlyList<int> newIndices) {
		ArgumentNullException.ThrowIfNull(sourceIndices);
		newIndices = Array.Empty<int>();
		if(!CanMoveBlock(sourceIndices, offset)) {
			return false;
		}
		var selectedItems = _ItemsAt(sourceIndices);
		var preservedAnchorSelected = _selectedIndex >= 0 && _selectedIndex < _items.Count;
		// The anchor is tracked by key because positions change; the default value is never read
		// when there is no anchor.
		var trackedAnchor = preservedAnchorSelected ? _keyOf(_items[_selectedIndex]) : default!;
		if(!ListReorder.TryMoveSelectedTowardNeighbor(_items, selectedItems, offset)) {
			return false;
		}
		// New positions are found by item equality against the hash set, not by key.
		newIndices = [.. Enumerable.Range(0, _items.Count).Where(index => selectedItems.Contains(_items[index]))];
		// If the anchor item was not part of the moved block, SetSelection falls back to the last
		// new index.
		var newAnchor = preservedAnchorSelected ? _items.FindIndex(item => EqualityComparer<TKey>.Default.Equals(_keyOf(item), trackedAnchor)) : -1;
		SetSelection(newIndices, newAnchor);
		return true;
	}
	public bool TryMoveIndicesTo(IReadOnlyList<int> sourceIndices, int targetIndex) => TryMoveIndicesTo(sourceIndices, targetIndex, out _);
	public bool TryMoveIndicesTo(IReadOnlyList<int> sourceIndices, int targetIndex, out IReadOnlyList<int> newIndices) {
		ArgumentNullException.ThrowIfNull(sourceIndices);
		newIndices = Array.Empty<int>();
		var preservedAnchorSelected = _selectedIndex >= 0 && _selectedIndex < _items.Count;
		var trackedAnchor = preservedAnchorSelected ? _keyOf(_items[_selectedIndex]) : default!;
		if(!ListReorder.TryMoveIndicesTo(_items, sourceIndices, targetIndex, out newIndices)) {
			return false;
		}
		var newAnchor = preservedAnchorSelected ? _items.FindIndex(item => EqualityComparer<TKey>.Default.Equals(_keyOf(item), trackedAnchor)) : -1;
		SetSelection(newIndices, newAnchor);
		return true;
	}
	public void Clear() {
		_items.Clear();
		_keys.Clear();
		SetSelection(Array.Empty<int>(), -1);
	}
	public bool TrySetItem(int index, TItem item) {
		if(index < 0 || index >= _items.Count) {
			return false;
		}
		var currentItem = _items[index];
		// Only a same-key replacement is allowed, so the key set needs no update.
		if(!_keyOf(currentItem).Equals(_keyOf(item))) {
			return false;
		}
		_items[index] = item;
		return true;
	}
	private bool _TryInsertItem(int index, TItem item, out int insertedIndex) {
		var key = _keyOf(item);
		// HashSet.Add both checks for and records the key; the index is then clamped, so
		// out-of-range positions insert at the start or end.
		if(!_keys.Add(key)) {
			insertedIndex = -1;
			return false;
		}
		insertedIndex = Math.Clamp(index, 0, _items.Count);
		_items.Insert(insertedIndex, item);
		return true;
	}
	private HashSet<TItem> _ItemsAt(IReadOnlyList<int> indices) {
		var items = new HashSet<TItem>();
		foreach(var index in from index in indices where index >= 0 && index < _items.Count select index) {
			items.Add(_items[index]);
		}
		return items;
	}
	private IReadOnlyList<int> _NormalizeIndices(IReadOnlyList<int> indices) {
		return [.. (from index in indices where index >= 0 && index < _items.Count select index).Distinct().OrderBy(index => index)];
	}
	private static int _ResolveAnchor(IReadOnlyList<int> indices, int anchorIndex) => indices.Count == 0 ? -1 : indices.Contains(anchorIndex) ? anchorIndex : indices[^1];
	/// <summary>
	/// For example, (4,3) gives 2, (-1,5) gives -1, and any index with count 0 gives -1.
	/// </summary>
	private static int _ClampSelectionIndex(int index, int count) => count == 0 ? -1 : index < 0 ? -1 : index >= count ? count - 1 : index;
}
