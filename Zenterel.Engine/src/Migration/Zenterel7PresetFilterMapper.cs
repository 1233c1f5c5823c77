/*
 * Exposes the type-key factory table: one call checks whether a legacy key is known, the other
 * dispatches an element to its factory.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Zenterel.Engine.Migration;
using Zenterel.Filters;
using Zenterel.Filters.Attributes;
using Zenterel.Filters.Audio;
using Zenterel.Filters.Case;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Misc;
using Zenterel.Filters.Replace;
using Zenterel.Filters.Space;
using Zenterel.Filters.Trimming;
using Zenterel.Models.Filters;
using Zenterel.Models.Media;

namespace Zenterel.Engine.Migration
{
    /// <summary>Maps a single ZENTEREL 7 <c>&lt;Filter&gt;</c> <c>stateJson</c> body to an ZENTEREL 8 <see cref="BaseFilter"/>.</summary>
    internal static partial class Zenterel7PresetFilterMapper
    {
        /// <summary>
        /// A null result means the filter was skipped; the reason, if any, has already been added
        /// to warnings.
        /// </summary>
        private delegate BaseFilter? FilterFactory(
            XElement inner,
            IReadOnlyList<string> listSearchDirectories,
            List<string> warnings);

        /// <summary>
        /// Built once when the type is initialized, through the factory builder in the companion
        /// partial file.
        /// </summary>
        private static readonly Dictionary<string, FilterFactory> _typeKeyToFactory = _BuildTypeKeyToFactory();

        /// <summary>
        /// Marks where the file name sits in counter prefix or suffix text when choosing the
        /// counter position.
        /// </summary>
        private const string FileNameToken = "<file-name>";

        public static bool IsKnownType(string typeKey) => _typeKeyToFactory.ContainsKey(typeKey);

        /// <summary>
        /// Returns null both for an unknown key, which adds no warning, and for a factory that
        /// skips. IsKnownType tells the two cases apart.
        /// </summary>
        public static BaseFilter? TryCreate(
            string typeKey,
            XElement inner,
            IReadOnlyList<string> listSearchDirectories,
            List<string> warnings)
        {
            if (!_typeKeyToFactory.TryGetValue(typeKey, out var factory))
            {
                return null;
            }

            return factory(inner, listSearchDirectories, warnings);
        }
    }
}
