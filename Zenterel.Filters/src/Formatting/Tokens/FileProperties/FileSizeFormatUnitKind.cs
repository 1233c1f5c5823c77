/*
 * Unit choices for file size text: Auto, Bytes, Kb, Mb or Gb.
 */
namespace Zenterel.Filters.Formatting.Tokens.FileProperties;

internal enum FileSizeFormatUnitKind { Auto, Bytes, Kb, Mb, Gb }
