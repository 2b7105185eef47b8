/*
 * Turns plain changelog text into a WPF FlowDocument with one Paragraph per non-blank line. Render
 * sorts each line, in order, into one of three kinds: a version heading (a following underline
 * line is consumed with it), a bullet entry whose type is a known word, or plain text. The brush,
 * font and size properties are read while the blocks are built, so set them before calling Render.
 * VersionCount is reset and recounted on every call.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace SoftwareUpdate.UserInterface {
    internal class ChangelogTextRenderer {
        /// <summary>
        /// Width of the type label column in device-independent units. CreateEntry uses it both as
        /// the label width and as the hanging indent, so wrapped entry text lines up after the
        /// label.
        /// </summary>
        private const double LabelWidth = 78;

        /// <summary>
        /// Matches an optional V, then a version of at least two dot-separated numbers, then space,
        /// dash, space and the rest. "v2.1 - Initial release" gives "2.1" and "Initial release"; "2
        /// - x" is not a heading.
        /// </summary>
        private static readonly Regex VersionRegex = new Regex(@"^\s*(?:V\s*)?(\d+(?:\.\d+)+)\s+-\s+(.+?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// A line of three or more = or - characters, treated as the underline of the heading just
        /// above it.
        /// </summary>
        private static readonly Regex UnderlineRegex = new Regex(@"^\s*[=-]{3,}\s*$", RegexOptions.Compiled);
        /// <summary>
        /// A - or * bullet with an optional letters-only type before a colon. "- fixed: crash on
        /// start" gives type "fixed" and text "crash on start"; a bullet without a colon gives an
        /// empty type.
        /// </summary>
        private static readonly Regex EntryRegex = new Regex(@"^\s*[-*]\s+(?:([A-Za-z]+):\s*)?(.*?)\s*$", RegexOptions.Compiled);

        /// <summary>
        /// Type words grouped by colour. Matching ignores case, and a word outside all four lists
        /// makes the line render as plain text.
        /// </summary>
        private static readonly string[] AddedTypes = { "Added", "New" };
        private static readonly string[] ChangedTypes = { "Changed", "Updated", "Improved" };
        private static readonly string[] FixedTypes = { "Fixed", "Removed", "Security" };
        private static readonly string[] OtherTypes = { "Deprecated" };

        public System.Windows.Media.Brush Foreground { get; set; } = SystemColors.WindowTextBrush;
        public System.Windows.Media.Brush SecondaryForeground { get; set; } = SystemColors.GrayTextBrush;
        public System.Windows.Media.Brush BorderBrush { get; set; } = SystemColors.ControlDarkBrush;
        public System.Windows.Media.Brush AddedForeground { get; set; } = System.Windows.Media.Brushes.Green;
        public System.Windows.Media.Brush ChangedForeground { get; set; } = System.Windows.Media.Brushes.DarkOrange;
        public System.Windows.Media.Brush FixedForeground { get; set; } = System.Windows.Media.Brushes.IndianRed;
        public System.Windows.Media.Brush OtherForeground { get; set; } = SystemColors.HotTrackBrush;
        public System.Windows.Media.FontFamily FontFamily { get; set; } = SystemFonts.MessageFontFamily;
        public double FontSize { get; set; } = 13;

        /// <summary>
        /// Number of version headings found by the last Render call.
        /// </summary>
        public int VersionCount { get; private set; }

        public FlowDocument Render(string text) {
            FlowDocument document = new FlowDocument {
                FontFamily = FontFamily,
                FontSize = FontSize,
                Foreground = Foreground,
                Background = System.Windows.Media.Brushes.Transparent,
                PagePadding = new Thickness(16, 4, 16, 16),
                TextAlignment = System.Windows.TextAlignment.Left
            };

            // Reset so the first heading of this render gets no separator line.
            VersionCount = 0;

            // Null becomes empty text, a leading byte order mark is removed, and CRLF or lone CR
            // endings become LF before splitting. Empty input therefore yields a document with no
            // blocks.
            string[] lines = (text ?? string.Empty).TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');

            for (int i = 0; i < lines.Length; i++) {
                string line = lines[i].Replace("\t", "    ");

                if (string.IsNullOrWhiteSpace(line)) {
                    continue;
                }

                Match versionMatch = VersionRegex.Match(line);
                if (versionMatch.Success) {
                    document.Blocks.Add(CreateVersionHeadline(versionMatch.Groups[1].Value, versionMatch.Groups[2].Value, VersionCount > 0));
                    VersionCount++;

                    // Checks the next raw line; an underline is skipped so it doesn't render as a
                    // plain paragraph.
                    if (i + 1 < lines.Length && UnderlineRegex.IsMatch(lines[i + 1])) {
                        i++;
                    }

                    continue;
                }

                Match entryMatch = EntryRegex.Match(line);
                string type = entryMatch.Success ? entryMatch.Groups[1].Value : null;
                System.Windows.Media.Brush typeBrush = GetTypeBrush(type);

                // Needs both a known type and non-empty text. "- Note: x" or "- Fixed:" with
                // nothing after it falls through to a plain paragraph holding the whole line,
                // bullet included.
                if (entryMatch.Success && typeBrush != null && entryMatch.Groups[2].Length > 0) {
                    document.Blocks.Add(CreateEntry(type, typeBrush, entryMatch.Groups[2].Value));
                    continue;
                }

                document.Blocks.Add(CreatePlain(line.TrimEnd()));
            }

            return document;
        }

        /// <summary>
        /// Returns null for an empty or unknown type, which Render takes to mean the line is not a
        /// typed entry.
        /// </summary>
        private System.Windows.Media.Brush GetTypeBrush(string type) {
            if (string.IsNullOrEmpty(type)) {
                return null;
            }

            if (Contains(AddedTypes, type)) {
                return AddedForeground;
            }

            if (Contains(ChangedTypes, type)) {
                return ChangedForeground;
            }

            if (Contains(FixedTypes, type)) {
                return FixedForeground;
            }

            if (Contains(OtherTypes, type)) {
                return OtherForeground;
            }

            return null;
        }

        private static bool Contains(string[] types, string type) {
            foreach (string entry in types) {
                if (string.Equals(entry, type, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The separator flag adds a top border with extra margin and padding. Render sets it for
        /// every heading after the first, to divide versions.
        /// </summary>
        private Paragraph CreateVersionHeadline(string version, string date, bool separator) {
            Paragraph paragraph = new Paragraph {
                Margin = new Thickness(0, separator ? 10 : 8, 0, 4),
                Padding = new Thickness(0, separator ? 12 : 0, 0, 0),
                BorderBrush = BorderBrush,
                BorderThickness = new Thickness(0, separator ? 1 : 0, 0, 0)
            };

            paragraph.Inlines.Add(new Run(version) { FontSize = FontSize + 3, FontWeight = FontWeights.Bold });
            paragraph.Inlines.Add(new Run("   " + date) { Foreground = SecondaryForeground });

            return paragraph;
        }

        /// <summary>
        /// Hanging indent: the left margin shifts the paragraph by LabelWidth and the negative
        /// TextIndent pulls the first line back. The label therefore sits at the left edge, and
        /// wrapped text aligns under the first word after it.
        /// </summary>
        private Paragraph CreateEntry(string type, System.Windows.Media.Brush typeBrush, string text) {
            Paragraph paragraph = new Paragraph {
                Margin = new Thickness(LabelWidth, 4, 0, 4),
                TextIndent = -LabelWidth
            };

            TextBlock label = new TextBlock {
                Text = Capitalize(type),
                Width = LabelWidth,
                Foreground = typeBrush,
                FontFamily = FontFamily,
                FontSize = FontSize,
                FontWeight = FontWeights.SemiBold
            };

            // A fixed-width TextBlock, rather than a Run, makes every entry's text start at the
            // same column. Baseline alignment keeps the label level with the text Run.
            paragraph.Inlines.Add(new InlineUIContainer(label) { BaselineAlignment = BaselineAlignment.Baseline });
            paragraph.Inlines.Add(new Run(text));

            return paragraph;
        }

        private Paragraph CreatePlain(string text) {
            return new Paragraph(new Run(text)) { Margin = new Thickness(0, 4, 0, 4) };
        }

        /// <summary>
        /// Normalises casing, so "FIXED" becomes "Fixed"; an empty string is returned unchanged.
        /// </summary>
        private static string Capitalize(string type) {
            return type.Length == 0 ? type : char.ToUpperInvariant(type[0]) + type.Substring(1).ToLowerInvariant();
        }
    }
}
