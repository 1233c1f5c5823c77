/*
 * Converts the argument text of an "if" format token to and from an editable condition plus
 * then/else branches, and exposes that as a token editor view model. Parsing runs TryParseIfArgs
 * then TryParseCond, which recognizes a cond that is exactly one isempty, equals, contains or
 * startswith helper token and otherwise treats the whole cond text as a not-empty check. Building
 * runs the other way: BuildCond writes any negated test as its positive helper, and BuildInnerText
 * swaps then and else to keep the meaning. So a negated test comes back from a round trip as a
 * positive test with swapped branches. Condition edits are re-raised as a change of
 * ResultingFormatString.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterEditors.Conditions;
using Zenterel.Filters.Conditions;
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

internal static class IfFormatTokenCondCodec
{
   /// <summary>
   /// The keys an if token must carry, exactly: no more and no fewer.
   /// </summary>
   private static readonly string[] _ifKeys = [ "cond", "then", "else" ];

   /// <summary>
   /// True for the three negated tests; BuildCond writes the positive helper for them, so callers
   /// must swap the branches for the output to keep its meaning.
   /// </summary>
   public static bool ShouldSwapBranches(TextConditionTest test)
   {
      return test is TextConditionTest.NotEqual
         or TextConditionTest.NotContains
         or TextConditionTest.DoesNotStartWith;
   }

   public static string BuildCond(TextCondition condition)
   {
      ArgumentNullException.ThrowIfNull(condition);

      // Negated tests are mapped to their positive form here, so the throwing negated arm below is
      // not reached through this mapping.
      TextConditionTest test = _ToPositiveTest(condition.Test);
      string value = condition.Value ?? string.Empty;
      string compare = condition.Compare ?? string.Empty;

      // IsNotEmpty writes the value bare, which TryParseCond reads back as IsNotEmpty through its
      // default case. For example, NotContains with value V and compare C becomes a contains
      // helper with text=V and value=C, plus caseSensitive only when it is true.
      return test switch
      {
         TextConditionTest.IsNotEmpty => value,
         TextConditionTest.IsEmpty => _BuildHelperToken("isempty", [ ("value", value) ]),
         TextConditionTest.Equal => _BuildCompareHelper("equals", [ ("a", value), ("b", compare) ], condition.CaseSensitive),
         TextConditionTest.Contains => _BuildCompareHelper("contains", [ ("text", value), ("value", compare) ], condition.CaseSensitive),
         TextConditionTest.StartsWith => _BuildCompareHelper("startswith", [ ("text", value), ("prefix", compare) ], condition.CaseSensitive),
         TextConditionTest.NotEqual or TextConditionTest.NotContains or TextConditionTest.DoesNotStartWith =>
            throw new InvalidOperationException("Negative tests must be normalized before BuildCond."),
         _ => throw new ArgumentOutOfRangeException(nameof(test), test, null)
      };
   }

   public static bool TryParseIfArgs(string? args, out TextCondition condition, out string then, out string elseBranch)
   {
      // The outs are preset so they hold defined values on every false return.
      condition = new TextCondition(string.Empty, TextConditionTest.IsNotEmpty, string.Empty, false);
      then = string.Empty;
      elseBranch = string.Empty;

      // Any missing or extra key rejects the whole argument text.
      if (!NamedFormatOptionsBuilder.TryParse(args, out Dictionary<string, string>? map) ||
         !_HasExactKeySet(map, _ifKeys))
      {
         return false;
      }

      if (!TryParseCond(NamedFormatOptionsBuilder.GetString(map, "cond", string.Empty), out condition))
      {
         return false;
      }

      then = NamedFormatOptionsBuilder.GetString(map, "then", string.Empty);
      elseBranch = NamedFormatOptionsBuilder.GetString(map, "else", string.Empty);
      return true;
   }

   public static bool TryParseCond(string? cond, out TextCondition condition)
   {
      // This is the default result: the whole cond text becomes the value of a not-empty check. It
      // is used whenever cond is not exactly one token, and for any token other than the listed
      // helpers.
      condition = new TextCondition(cond, TextConditionTest.IsNotEmpty, string.Empty, false);
      if (!_TryGetSingleToken(cond, out FormatTokenSpan? token))
      {
         return true;
      }

      // Unparseable helper arguments become an empty map, which then fails the key checks of the
      // isempty and compare helpers, so those return false.
      if (!NamedFormatOptionsBuilder.TryParse(token!.Args, out Dictionary<string, string>? tokenMap))
      {
         tokenMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      }

      return token.CanonicalName switch
      {
         "isempty" => _TryParseIsEmpty(tokenMap, out condition),
         "equals" => _TryParseCompareHelper(tokenMap, "a", "b", TextConditionTest.Equal, out condition),
         "contains" => _TryParseCompareHelper(tokenMap, "text", "value", TextConditionTest.Contains, out condition),
         "startswith" => _TryParseCompareHelper(tokenMap, "text", "prefix", TextConditionTest.StartsWith, out condition),
         // Nested if/default cond helpers are not user-editable condition shapes.
         "if" or "default" => false,
         _ => true
      };
   }

   private static TextConditionTest _ToPositiveTest(TextConditionTest test)
   {
      return test switch
      {
         TextConditionTest.NotEqual => TextConditionTest.Equal,
         TextConditionTest.NotContains => TextConditionTest.Contains,
         TextConditionTest.DoesNotStartWith => TextConditionTest.StartsWith,
         TextConditionTest.IsEmpty => TextConditionTest.IsEmpty,
         TextConditionTest.IsNotEmpty => TextConditionTest.IsNotEmpty,
         TextConditionTest.Equal => TextConditionTest.Equal,
         TextConditionTest.Contains => TextConditionTest.Contains,
         TextConditionTest.StartsWith => TextConditionTest.StartsWith,
         _ => test
      };
   }

    private static string _BuildHelperToken(string canonicalName, IReadOnlyList<(string Key, string Value)> pairs)
    {
       // The helper is wrapped in angle brackets so the cond forms a single token, which
       // TryParseCond matches back by its canonical name.
       string args = $"{canonicalName}:{NamedFormatOptionsBuilder.Join([.. pairs])}";
       return $"<{args}>";
    }

    private static string _BuildCompareHelper(string canonicalName, IReadOnlyList<(string Key, string Value)> pairs, bool caseSensitive)
    {
       // A copy is made so appending caseSensitive leaves the caller's pairs unchanged. The flag
       // is written only when true, which matches GetBool's false default when parsing.
       var all = new List<(string Key, string Value)>(pairs);
       if (caseSensitive)
       {
          all.Add(("caseSensitive", NamedFormatOptionsBuilder.FormatBool(true)));
       }

       return _BuildHelperToken(canonicalName, all);
    }

   private static bool _TryGetSingleToken(string? cond, out FormatTokenSpan? token)
   {
      token = null;
      // The text is trimmed so surrounding whitespace does not stop the token from spanning the
      // whole text.
      string text = cond!.Trim();
      FormatStringParseResult parsed = FormatStringSyntax.TryValidate(text);
      if (!parsed.Success || parsed.Tokens.Count != 1)
      {
         return false;
      }

      FormatTokenSpan candidate = parsed.Tokens[0];
      // Rejects text with anything before or after the token, such as "x<equals:...>";
      // TryParseCond then treats that text as a plain not-empty check.
      if (candidate.Start != 0 || candidate.Start + candidate.Length != text.Length)
      {
         return false;
      }

      token = candidate;
      return true;
   }

    private static bool _TryParseIsEmpty(Dictionary<string, string> map, out TextCondition condition)
    {
       // isempty must carry exactly one key, value.
       if (!_HasExactKeySet(map, [ "value" ]))
       {
          condition = null!;
          return false;
       }

     condition = new TextCondition(NamedFormatOptionsBuilder.GetString(map, "value", string.Empty), TextConditionTest.IsEmpty, string.Empty, false);
       return true;
    }

    private static bool _TryParseCompareHelper(
       Dictionary<string, string> map,
       string requiredLeftKey,
       string requiredRightKey,
       TextConditionTest test,
       out TextCondition condition)
    {
       // Both operand keys are required, caseSensitive is optional and defaults to false, and any
       // other key rejects the helper. Matching against the allowed keys ignores case.
       if (!_HasOnlyAllowedKeys(map, [ requiredLeftKey, requiredRightKey, "caseSensitive" ]) ||
          !map.ContainsKey(requiredLeftKey) ||
          !map.ContainsKey(requiredRightKey))
       {
          condition = null!;
          return false;
       }

       condition = new TextCondition(
          NamedFormatOptionsBuilder.GetString(map, requiredLeftKey, string.Empty),
          test,
          NamedFormatOptionsBuilder.GetString(map, requiredRightKey, string.Empty),
          NamedFormatOptionsBuilder.GetBool(map, "caseSensitive", false));
       return true;
    }

    private static bool _HasExactKeySet(Dictionary<string, string> map, string[] expectedKeys)
    {
       // The count check plus the presence of each expected key means the map holds exactly these
       // keys, because its keys are distinct under its comparer.
       if (map.Count != expectedKeys.Length)
       {
          return false;
       }

       foreach (string expected in expectedKeys)
       {
          if (!map.ContainsKey(expected))
          {
             return false;
          }
       }

       return true;
    }

    private static bool _HasOnlyAllowedKeys(Dictionary<string, string> map, string[] allowedKeys)
    {
       foreach (string key in map.Keys)
       {
          if (!Array.Exists(allowedKeys, x => x.Equals(key, StringComparison.OrdinalIgnoreCase)))
          {
             return false;
          }
       }

       return true;
    }
}

internal sealed partial class IfFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
   [ObservableProperty]
   private string _then = string.Empty;

   [ObservableProperty]
   private string _else = string.Empty;

   public IfFormatTokenEditorViewModel(string? args)
      : base("If", "if")
   {
      Condition = new TextConditionEditorViewModel();
      Condition.PropertyChanged += _OnConditionPropertyChanged;

      // When args fail to parse, the editor keeps a fresh condition and empty branches.
      if (IfFormatTokenCondCodec.TryParseIfArgs(args, out TextCondition condition, out string then, out string elseBranch))
      {
         Condition.Load(condition);
         Then = then;
         Else = elseBranch;
      }
   }

   public static bool TryCreate(string? args, out IfFormatTokenEditorViewModel? editor)
   {
      // Blank args are accepted and yield an empty editor; only non-blank args that fail to parse
      // are refused.
      if (!string.IsNullOrWhiteSpace(args) && !IfFormatTokenCondCodec.TryParseIfArgs(args, out _, out _, out _))
      {
         editor = null;
         return false;
      }

      editor = new IfFormatTokenEditorViewModel(args);
      return true;
   }

   public TextConditionEditorViewModel Condition { get; }

   public override string BuildInnerText()
   {
      TextCondition condition = Condition.ToCondition();
      string cond = IfFormatTokenCondCodec.BuildCond(condition);
      string then = Then ?? string.Empty;
      string elseBranch = Else ?? string.Empty;

      // This restores the meaning after BuildCond wrote the positive helper. For example, NotEqual
      // with then "Y" and else "N" is written as an equals cond with then "N" and else "Y".
      if (IfFormatTokenCondCodec.ShouldSwapBranches(condition.Test))
      {
         (then, elseBranch) = (elseBranch, then);
      }

      (string Key, string Value)[] pairs = [ ("cond", cond), ("then", then), ("else", elseBranch) ];
      string args = NamedFormatOptionsBuilder.Join(pairs);
      return $"{CanonicalName}:{args}";
   }

   /// <summary>
   /// Condition edits happen inside the child view model, so they are forwarded here to refresh the
   /// resulting format string.
   /// </summary>
   private void _OnConditionPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
   {
      OnPropertyChanged(nameof(ResultingFormatString));
   }
}
