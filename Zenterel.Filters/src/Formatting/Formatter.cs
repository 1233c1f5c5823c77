/*
 * Delegate for compiled templates that turns a RenameItem into text.
 */
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting;

internal delegate string Formatter(RenameItem item);
