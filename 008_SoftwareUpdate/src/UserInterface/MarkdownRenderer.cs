using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
// Converts a Markdown document into a WPF FlowDocument. This is a deliberately small Markdown
// engine - it covers the elements release notes are normally written with (headings, emphasis,
// code blocks and spans, links, lists, block quotes, tables, images and horizontal rules) and
// leaves anything else as plain text instead of silently mangling it.
///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
namespace SoftwareUpdate.UserInterface
{
    /// <summary>
    /// Colors, fonts and BaseUri are read during Render, so changing them affects only documents
    /// rendered afterwards.
    /// </summary>
    internal class MarkdownRenderer
    {
        //=======================================================================================================================
        // Regular expressions used when parsing markdown. They are compiled once and shared by all renderer instances.
        //=======================================================================================================================
        private static readonly Regex AtxHeadingRegex = new Regex(@"^ {0,3}(#{1,6})(?:[ \t]+(.*?))?(?:[ \t]+#+)?[ \t]*$", RegexOptions.Compiled);
        private static readonly Regex SetextUnderlineRegex = new Regex(@"^ {0,3}(=+|-+)[ \t]*$", RegexOptions.Compiled);
        /// <summary>
        /// The backreference requires one character throughout, with optional spaces between. "- -
        /// -" matches but "-*-" does not.
        /// </summary>
        private static readonly Regex HorizontalRuleRegex = new Regex(@"^ {0,3}([-*_])(?:[ \t]*\1){2,}[ \t]*$", RegexOptions.Compiled);
        private static readonly Regex FenceRegex = new Regex(@"^ {0,3}(`{3,}|~{3,})", RegexOptions.Compiled);
        private static readonly Regex BlockquoteRegex = new Regex(@"^ {0,3}> ?(.*)$", RegexOptions.Compiled);
        /// <summary>
        /// Groups: 1 indent, 2 marker, 3 spaces after the marker, 4 content. A marker must be
        /// followed by a space or end the line, so "-foo" and "1.5" are not list items.
        /// </summary>
        private static readonly Regex ListItemRegex = new Regex(@"^( *)([-*+]|\d{1,9}[.)])(?:( +)(.*))?$", RegexOptions.Compiled);
        /// <summary>
        /// Every separator cell needs at least one '-', optionally framed by ':' for alignment.
        /// </summary>
        private static readonly Regex TableSeparatorRegex = new Regex(@"^ *\|? *:?-+:? *(\| *:?-+:? *)*\|? *$", RegexOptions.Compiled);
        /// <summary>
        /// Only http, https and mailto qualify, so other text in angle brackets stays literal.
        /// </summary>
        private static readonly Regex AutoLinkRegex = new Regex(@"^<((?:https?|mailto):[^<>\s]+)>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// The last character may not be trailing punctuation or a closing quote, bracket or
        /// parenthesis. A URL followed by ")." in running text therefore ends before the
        /// parenthesis.
        /// </summary>
        private static readonly Regex BareUrlRegex = new Regex(@"^(?:https?://|www\.)[^\s<>]*[^\s<>.,;:!?""')\]]", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Matches "&lt;br&gt;", "&lt;br/&gt;" and "&lt;br /&gt;" in any case.
        /// </summary>
        private static readonly Regex LineBreakTagRegex = new Regex(@"^<br\s*/?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // True while the label of a hyperlink is parsed; links cannot be nested inside links.
        private bool insideHyperlink;

        //=======================================================================================================================
        // The base address that relative links and image sources are resolved against. When it is null (the common case for
        // text that does not come from a specific file) relative links are rendered as plain text since they cannot be
        // followed anyway.
        //=======================================================================================================================
        public Uri BaseUri { get; set; }

        //=======================================================================================================================
        // Colors and fonts default to the values of the user's theme (SystemColors/SystemFonts) so the text stays readable in
        // light and dark modes; they can be overridden with other values.
        //=======================================================================================================================
        public Brush Foreground { get; set; } = SystemColors.WindowTextBrush;
        public Brush SecondaryForeground { get; set; } = SystemColors.GrayTextBrush;
        public Brush LinkForeground { get; set; } = SystemColors.HotTrackBrush;
        public Brush CodeBackground { get; set; } = SystemColors.ControlBrush;
        public Brush BorderBrush { get; set; } = SystemColors.ControlDarkBrush;
        public FontFamily FontFamily { get; set; } = SystemFonts.MessageFontFamily;
        public FontFamily MonospaceFontFamily { get; set; } = new FontFamily("Consolas, Courier New");
        public double FontSize { get; set; } = 13;

        //============================================================================================
        // Converts the markdown into a document. Parsing is done in two passes: the block structure
        // (lines, block-level elements) first and inline markup (emphasis, code spans, links) inside
        // paragraphs, headings and table cells afterwards.
        //============================================================================================
        public FlowDocument Render(string markdown)
        {
            FlowDocument document = new FlowDocument
            {
                FontFamily = FontFamily,
                FontSize = FontSize,
                Foreground = Foreground,
                Background = Brushes.Transparent,
                PagePadding = new Thickness(16, 8, 16, 16),
                TextAlignment = TextAlignment.Left
            };

            // "\r\n" is replaced before the lone '\r'. The other order would turn every Windows
            // line ending into two breaks and end each paragraph after its first line. Tabs become
            // four spaces so that GetIndent, which counts spaces only, also measures tab-indented
            // list content.
            string normalized = (markdown ?? string.Empty).TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n').Replace("\t", "    ");
            ParseBlocks(normalized.Split('\n').ToList(), document.Blocks);

            // The first block needs no top margin; the page padding already separates it from the edge.
            if (document.Blocks.FirstBlock != null)
            {
                // Thickness is a value type, so the margin is replaced as a whole, with only the
                // top set to zero.
                document.Blocks.FirstBlock.Margin = new Thickness(document.Blocks.FirstBlock.Margin.Left, 0, document.Blocks.FirstBlock.Margin.Right, document.Blocks.FirstBlock.Margin.Bottom);
            }

            return document;
        }

        //============================================================================================
        // Parses a list of lines as block-level markdown and appends the resulting elements to the
        // given block collection. The same method is used for the document and for nested content
        // such as block quotes and list item bodies.
        //============================================================================================
        private void ParseBlocks(List<string> lines, BlockCollection target)
        {
            List<string> paragraph = new List<string>();

            void FlushParagraph()
            {
                if (paragraph.Count > 0)
                {
                    target.Add(CreateParagraph(paragraph));
                    paragraph.Clear();
                }
            }

            int i = 0;
            while (i < lines.Count)
            {
                string line = lines[i];

                //-------------------------------------------------------------------------------
                // Blank lines end whatever block element is in progress.
                //-------------------------------------------------------------------------------
                if (string.IsNullOrWhiteSpace(line))
                {
                    FlushParagraph();
                    i++;
                    continue;
                }

                //-------------------------------------------------------------------------------
                // Setext headings ("Heading" followed by a line of "=" or "-"). An underline always
                // belongs to the text immediately above it, including when a marker can also start
                // a list or a thematic break somewhere else.
                //-------------------------------------------------------------------------------
                if (paragraph.Count > 0 && SetextUnderlineRegex.IsMatch(line))
                {
                    // This check runs before the thematic break and list checks, so "---" under
                    // text makes a level 2 heading rather than a rule or an empty list item. The
                    // regex guarantees that the first non-space character is '=' or '-'.
                    int setextLevel = line.Trim()[0] == '=' ? 1 : 2;
                    target.Add(CreateHeading(string.Join(" ", paragraph.Select(p => p.Trim())), setextLevel));
                    paragraph.Clear();
                    i++;
                    continue;
                }

                //-------------------------------------------------------------------------------
                // Fenced code blocks. All content until the closing fence (or the end of the
                // document) is taken literally - no inline markup and no block markup is
                // interpreted inside, which is the usual expectation for code.
                //-------------------------------------------------------------------------------
                Match fenceMatch = FenceRegex.Match(line);
                if (fenceMatch.Success)
                {
                    FlushParagraph();

                    // Only the marker run is kept; any text after the opening fence, such as a
                    // language name, is ignored.
                    string fence = fenceMatch.Groups[1].Value;
                    List<string> code = new List<string>();
                    i++;
                    // The closing line may be indented, and any run starting with the opening
                    // fence closes the block, so a longer run of the same character also ends it.
                    // Without a closing fence the block runs to the end of the document, and the
                    // increment below moves i past the last line.
                    while (i < lines.Count && !lines[i].TrimStart().StartsWith(fence))
                    {
                        code.Add(lines[i]);
                        i++;
                    }
                    i++; // skip the closing fence if present

                    target.Add(CreateCodeBlock(code));
                    continue;
                }

                //-------------------------------------------------------------------------------
                // ATX headings ("## Heading").
                //-------------------------------------------------------------------------------
                Match headingMatch = AtxHeadingRegex.Match(line);
                if (headingMatch.Success)
                {
                    FlushParagraph();
                    // Group 2 is empty for a lone "#", which gives an empty heading. "#tag"
                    // without a following space or tab does not match and stays paragraph text,
                    // and so do seven or more '#'.
                    target.Add(CreateHeading(headingMatch.Groups[2].Value, headingMatch.Groups[1].Length));
                    i++;
                    continue;
                }

                //-------------------------------------------------------------------------------
                // Thematic breaks ("---", "***" or "___").
                //-------------------------------------------------------------------------------
                if (HorizontalRuleRegex.IsMatch(line))
                {
                    FlushParagraph();
                    target.Add(CreateHorizontalRule());
                    i++;
                    continue;
                }

                //-------------------------------------------------------------------------------
                // Block quotes. The quote markers are removed and the remaining lines (which can
                // contain nested block elements such as lists) are parsed as a new block level.
                //-------------------------------------------------------------------------------
                if (BlockquoteRegex.IsMatch(line))
                {
                    FlushParagraph();
                    List<string> quote = new List<string>();
                    // A line without '>' ends the quote, so a following unmarked line starts a new
                    // paragraph outside it. ">> x" leaves "> x", which the recursive parse turns
                    // into a nested quote.
                    while (i < lines.Count)
                    {
                        Match quoteMatch = BlockquoteRegex.Match(lines[i]);
                        if (!quoteMatch.Success)
                            break;
                        quote.Add(quoteMatch.Groups[1].Value);
                        i++;
                    }

                    Section quoteSection = new Section
                    {
                        BorderBrush = BorderBrush,
                        BorderThickness = new Thickness(3, 0, 0, 0),
                        Padding = new Thickness(12, 0, 0, 0),
                        Margin = new Thickness(0, 4, 0, 8),
                        Foreground = SecondaryForeground
                    };
                    ParseBlocks(quote, quoteSection.Blocks);
                    target.Add(quoteSection);
                    continue;
                }

                //-------------------------------------------------------------------------------
                // Lists. An ordered list interrupting a paragraph must start at 1 (see
                // IsOrderedListItemNotStartingAtOne) because e.g. a line such as "1919. A good year"
                // is plain text rather than the start of a list.
                //-------------------------------------------------------------------------------
                if (ListItemRegex.IsMatch(line) &&
                    !(paragraph.Count > 0 && IsOrderedListItemNotStartingAtOne(line)))
                {
                    FlushParagraph();
                    // ParseList leaves i at the first line after the list.
                    target.Add(ParseList(lines, ref i));
                    continue;
                }

                //-------------------------------------------------------------------------------
                // GitHub-flavored-markdown style tables ("a | b" followed by a separator line).
                //-------------------------------------------------------------------------------
                if (line.Contains("|") && i + 1 < lines.Count && lines[i + 1].Contains("-") && TableSeparatorRegex.IsMatch(lines[i + 1]))
                {
                    FlushParagraph();
                    target.Add(ParseTable(lines, ref i));
                    continue;
                }

                //-------------------------------------------------------------------------------
                // A plain text line - it becomes (part of) a paragraph.
                //-------------------------------------------------------------------------------
                paragraph.Add(line);
                i++;
            }

            FlushParagraph();
        }

        //============================================================================================
        // Returns true if the line is an ordered list item whose number is not 1; such a line is
        // not recognized as a list when it directly follows paragraph text.
        //============================================================================================
        private static bool IsOrderedListItemNotStartingAtOne(string line)
        {
            string marker = ListItemRegex.Match(line).Groups[2].Value;
            // Only called after ListItemRegex matched, so group 2 is never empty. "2." gives true,
            // while "1)" and "-" give false.
            return char.IsDigit(marker[0]) && marker.TrimEnd('.', ')') != "1";
        }

        //============================================================================================
        // Returns the indentation width (spaces only) of a line, used to decide which items belong
        // to a nested list.
        //============================================================================================
        private static int GetIndent(string line)
        {
            int indent = 0;
            while (indent < line.Length && line[indent] == ' ')
                indent++;
            return indent;
        }

        //============================================================================================
        // Returns true if the line starts a block element that always ends a list item's content
        // or a table.
        //============================================================================================
        private static bool StartsOtherBlock(string line)
        {
            return AtxHeadingRegex.IsMatch(line) || FenceRegex.IsMatch(line) || BlockquoteRegex.IsMatch(line) || HorizontalRuleRegex.IsMatch(line);
        }

        //============================================================================================
        // Parses a list (bulleted or numbered, flat or nested). Consecutive list item lines of the
        // same marker style are collected along with their continuation lines; the item content is
        // then parsed recursively as blocks, which supports nested lists, block quotes and code
        // blocks inside list items as well.
        //============================================================================================
        private Block ParseList(List<string> lines, ref int i)
        {
            Match firstMarker = ListItemRegex.Match(lines[i]);
            int baseIndent = firstMarker.Groups[1].Length;
            bool ordered = char.IsDigit(firstMarker.Groups[2].Value[0]);

            List hostList = new List
            {
                MarkerStyle = ordered ? TextMarkerStyle.Decimal : TextMarkerStyle.Disc,
                Margin = new Thickness(0, 0, 0, 8),
                Padding = new Thickness(22, 0, 0, 0)
            };

            // The marker has at most nine digits, so the number always fits an int. "0." keeps the
            // list's default start.
            if (ordered && int.TryParse(firstMarker.Groups[2].Value.TrimEnd('.', ')'), out int orderedStart) && orderedStart > 0)
            {
                hostList.StartIndex = orderedStart;
            }

            // The lines of the item being collected and the indentation of its content.
            List<string> itemContent = null;
            int itemIndent = 0;

            // Setting itemContent to null afterwards makes a call without a new item do nothing,
            // so the final call after the loop can be unconditional.
            void AddPreviousItem()
            {
                if (itemContent == null)
                    return;

                ListItem item = new ListItem();
                ParseBlocks(itemContent, item.Blocks);

                // Adjust spacing inside the item so items do not seem separated by more space
                // than they are (which is a common glitch with the framework's default item
                // padding plus the paragraph margins).
                foreach (Paragraph p in item.Blocks.OfType<Paragraph>())
                {
                    p.Margin = new Thickness(0, 1, 0, 1);
                }
                foreach (List nested in item.Blocks.OfType<List>())
                {
                    nested.Margin = new Thickness(0);
                }

                // A bare marker line yields no blocks; the empty paragraph gives the item at least
                // one block.
                if (item.Blocks.Count == 0)
                    item.Blocks.Add(new Paragraph { Margin = new Thickness(0) });

                hostList.ListItems.Add(item);
                itemContent = null;
            }

            while (i < lines.Count)
            {
                string line = lines[i];

                //-------------------------------------------------------------------------------
                // Blank lines may still continue the current item (e.g. paragraphs separated by
                // blank lines) or may end the list; the next non-blank line decides.
                //-------------------------------------------------------------------------------
                if (string.IsNullOrWhiteSpace(line))
                {
                    int lookAhead = i + 1;
                    while (lookAhead < lines.Count && string.IsNullOrWhiteSpace(lines[lookAhead]))
                        lookAhead++;

                    if (lookAhead >= lines.Count || itemContent == null)
                        break; // everything has been blank till the end of the document

                    // A less indented line must be another item of this list (not less indented
                    // than the list and of the same order type); anything else ends the list.
                    Match nextMarker = ListItemRegex.Match(lines[lookAhead]);
                    int nextIndent = GetIndent(lines[lookAhead]);
                    // Example: after "- a" and a blank line, "  b" (indent 2, equal to itemIndent)
                    // continues the item as a second paragraph, while an unindented "b" ends the
                    // list.
                    if (nextIndent < itemIndent && (!nextMarker.Success || nextIndent < baseIndent || char.IsDigit(nextMarker.Groups[2].Value[0]) != ordered))
                    {
                        break;
                    }

                    // The blank line is kept as an empty entry so the recursive parse of the item
                    // still sees a paragraph break there.
                    itemContent.Add(string.Empty);
                    i++;
                    continue;
                }

                int indent = GetIndent(line);
                Match marker = ListItemRegex.Match(line);

                //-------------------------------------------------------------------------------
                // A less indented list marker ends this (sub)list.
                //-------------------------------------------------------------------------------
                if (marker.Success && indent < baseIndent)
                    break;

                // A marker indented at least itemIndent is not handled here. It falls through to
                // the continuation branch and becomes a nested list in the current item's content.
                if (marker.Success && (itemContent == null || indent < itemIndent))
                {
                    //---------------------------------------------------------------------------
                    // A new item with a different marker type (bulleted or numbered) ends this
                    // list.
                    //---------------------------------------------------------------------------
                    if (char.IsDigit(marker.Groups[2].Value[0]) != ordered)
                    {
                        break;
                    }

                    AddPreviousItem();

                    //---------------------------------------------------------------------------
                    // A new item. Its content indentation is the item's marker length plus the
                    // post-marker spacing when that is one to four spaces, otherwise one
                    // character width to the right of the marker.
                    //---------------------------------------------------------------------------
                    itemContent = new List<string>();
                    int afterMarker = marker.Groups[3].Length;
                    if (afterMarker == 0 || afterMarker > 4)
                        afterMarker = 1;

                    // Example: "- item" gives 0 + 1 + 1 = 2, and "10.  x" gives 0 + 3 + 2 = 5.
                    itemIndent = marker.Groups[1].Length + marker.Groups[2].Length + afterMarker;
                    itemContent.Add(marker.Groups[4].Value);
                    i++;
                    continue;
                }

                //-------------------------------------------------------------------------------
                // Continuation lines - deeply indented lines (including nested list items) are part
                // of this item's content; less indented plain text continues it as well (lazy
                // continuation), but a new block element (e.g. a heading) ends the item.
                //-------------------------------------------------------------------------------
                if (indent >= itemIndent)
                {
                    // indent >= itemIndent keeps the substring start inside the line. Removing
                    // exactly itemIndent keeps deeper indentation, so nested markers keep their
                    // relative indent.
                    itemContent.Add(line.Substring(itemIndent));
                }
                else if (StartsOtherBlock(line) || marker.Success)
                {
                    break;
                }
                else
                {
                    itemContent.Add(line.TrimStart());
                }
                i++;
            }

            AddPreviousItem();
            return hostList;
        }

        //============================================================================================
        // Parses a table block starting at the current line (the header row) and updates the line
        // index to the first line after the table.
        //============================================================================================
        private Block ParseTable(List<string> lines, ref int i)
        {
            List<string> header = SplitTableRow(lines[i]);
            List<TextAlignment> columnAlignments = SplitTableRow(lines[i + 1]).Select(c =>
            {
                    c = c.Trim();
                    // ":-:" centers, "-:" aligns right, ":-" and "-" align left.
                    if (c.StartsWith(":") && c.EndsWith(":")) return TextAlignment.Center;
                    if (c.EndsWith(":")) return TextAlignment.Right;
                    return TextAlignment.Left;
            }).ToList();

            // Skips the header row and the separator row; the caller has checked that both exist.
            i += 2;

            Table table = new Table
            {
                CellSpacing = 0,
                Margin = new Thickness(0, 4, 0, 8),
                BorderBrush = BorderBrush,
                BorderThickness = new Thickness(0.5)
            };

            // The header fixes the column count. AddRow drops extra cells of longer rows and fills
            // shorter rows with empty cells.
            for (int c = 0; c < header.Count; c++)
            {
                table.Columns.Add(new TableColumn { Width = GridLength.Auto });
            }

            TableRowGroup group = new TableRowGroup();
            table.RowGroups.Add(group);

            void AddRow(List<string> cells, bool isHeader)
            {
                TableRow row = new TableRow();
                if (isHeader)
                {
                    row.Background = CodeBackground;
                    row.FontWeight = FontWeights.SemiBold;
                }

                for (int c = 0; c < header.Count; c++)
                {
                    Paragraph cellContent = new Paragraph
                    {
                        Margin = new Thickness(0),
                        TextAlignment = c < columnAlignments.Count ? columnAlignments[c] : TextAlignment.Left
                    };
                    string cell = c < cells.Count ? cells[c].Trim() : string.Empty;
                    ParseInlines(cell, cellContent.Inlines);

                    TableCell tableCell = new TableCell(cellContent)
                    {
                        Padding = new Thickness(8, 3, 8, 3),
                        BorderBrush = BorderBrush,
                        BorderThickness = new Thickness(0.5)
                    };
                    row.Cells.Add(tableCell);
                }

                group.Rows.Add(row);
            }

            AddRow(header, true);
            // The table ends at a blank line, a line without a pipe or a line that starts another
            // block. Rows need no leading pipe.
            while (i < lines.Count && !string.IsNullOrWhiteSpace(lines[i]) && lines[i].Contains("|") && !StartsOtherBlock(lines[i]))
            {
                AddRow(SplitTableRow(lines[i]), false);
                i++;
            }

            return table;
        }

        //============================================================================================
        // Splits a table row ("a | b | c") into its cells, honoring backslash-escaped pipes.
        //============================================================================================
        private static List<string> SplitTableRow(string line)
        {
            string row = line.Trim();
            if (row.StartsWith("|"))
                row = row.Substring(1);
            // A trailing "\|" is an escaped pipe in the last cell, so it is not removed as a
            // border. "| a | b\|c |" splits into " a " and " b|c ".
            if (row.EndsWith("|") && !row.EndsWith("\\|"))
                row = row.Substring(0, row.Length - 1);

            List<string> cells = new List<string>();
            StringBuilder current = new StringBuilder();
            for (int i = 0; i < row.Length; i++)
            {
                // Only an escaped pipe is unescaped here; other backslashes stay in the cell for
                // ParseInlines.
                if (row[i] == '\\' && i + 1 < row.Length && row[i + 1] == '|')
                {
                    current.Append('|');
                    i++; // the backslash itself is no longer needed (it escaped the pipe)
                }
                else if (row[i] == '|')
                {
                    cells.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(row[i]);
                }
            }
            cells.Add(current.ToString());
            return cells;
        }

        //============================================================================================
        // Creates a paragraph from (possibly multiple) lines - line breaks are only kept for lines
        // ending with two spaces or a backslash; without this distinction every soft line after a
        // paragraph would start on a new line, which is considered bad rendering.
        //============================================================================================
        private Paragraph CreateParagraph(List<string> lines)
        {
            Paragraph paragraph = new Paragraph
            {
                Margin = new Thickness(0, 0, 0, 8)
            };

            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i];
                // The hard break is detected on the untrimmed line, because the Trim below removes
                // the two trailing spaces that signal it.
                bool hardBreak = line.EndsWith("  ") || line.EndsWith("\\");
                string content = line.Trim();
                if (content.EndsWith("\\"))
                    content = content.Substring(0, content.Length - 1);

                ParseInlines(content, paragraph.Inlines);
                // No separator follows the last line. Soft breaks become one space, so wrapped
                // source lines join into running text.
                if (i < lines.Count - 1)
                {
                    if (hardBreak)
                        paragraph.Inlines.Add(new LineBreak());
                    else
                        paragraph.Inlines.Add(new Run(" "));
                }
            }

            return paragraph;
        }

        //============================================================================================
        // Creates a heading paragraph. Higher-ranked headings are rendered with bigger fonts;
        // levels 1 and 2 are underlined and level 6 uses the secondary text color.
        //============================================================================================
        private Paragraph CreateHeading(string text, int level)
        {
            // The index is level - 1, clamped to 0..5. With FontSize 13, a level 3 heading gets 13
            // * 1.2 = 15.6. Levels 1 and 2 use SemiBold, the rest Bold.
            double[] scales = { 1.7, 1.4, 1.2, 1.05, 1.0, 0.95 };
            Paragraph paragraph = new Paragraph
            {
                FontSize = FontSize * scales[Math.Max(0, Math.Min(level, 6) - 1)],
                FontWeight = level <= 2 ? FontWeights.SemiBold : FontWeights.Bold,
                Margin = new Thickness(0, level <= 2 ? 16 : 12, 0, level <= 2 ? 8 : 4)
            };
            if (level <= 2)
            {
                paragraph.BorderBrush = BorderBrush;
                paragraph.BorderThickness = new Thickness(0, 0, 0, 1);
                paragraph.Padding = new Thickness(0, 0, 0, 4);
            }
            if (level == 6)
            {
                paragraph.Foreground = SecondaryForeground;
            }

            ParseInlines(text.Trim(), paragraph.Inlines);
            return paragraph;
        }

        //============================================================================================
        // Creates a code block paragraph.
        //============================================================================================
        private Paragraph CreateCodeBlock(List<string> lines)
        {
            Paragraph paragraph = new Paragraph
            {
                FontFamily = MonospaceFontFamily,
                FontSize = FontSize * 0.95,
                Background = CodeBackground,
                Padding = new Thickness(10, 8, 10, 8),
                Margin = new Thickness(0, 4, 0, 8)
            };

            for (int l = 0; l < lines.Count; l++)
            {
                // Breaks go only between lines, so no empty line trails the block. Each line is
                // one Run, so no markup inside is interpreted.
                if (l > 0)
                    paragraph.Inlines.Add(new LineBreak());
                paragraph.Inlines.Add(new Run(lines[l]));
            }

            return paragraph;
        }

        //============================================================================================
        // Creates a horizontal rule by using a thin border control.
        //============================================================================================
        private Block CreateHorizontalRule()
        {
            Border border = new Border
            {
                Height = 1,
                Background = BorderBrush,
                SnapsToDevicePixels = true
            };
            return new BlockUIContainer(border) { Margin = new Thickness(0, 8, 0, 8) };
        }

        //============================================================================================
        // Parses inline markdown (code spans, emphasis, links, images, automatic links and escapes)
        // inside the given text and appends the resulting elements to the collection.
        //============================================================================================
        private void ParseInlines(string text, InlineCollection target)
        {
            StringBuilder plain = new StringBuilder();

            void FlushPlain()
            {
                if (plain.Length > 0)
                {
                    target.Add(new Run(plain.ToString()));
                    plain.Clear();
                }
            }

            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];

                //-------------------------------------------------------------------------------
                // Backslash escapes - the next punctuation character is used literally without
                // the backslash ("\*not emphasis\*").
                //-------------------------------------------------------------------------------
                if (c == '\\' && i + 1 < text.Length && (char.IsPunctuation(text[i + 1]) || char.IsSymbol(text[i + 1])))
                {
                    // Escapes are handled before code spans and emphasis, so "\`" and "\*" never
                    // open markup. A backslash before a letter or digit is not an escape and stays
                    // in the text.
                    plain.Append(text[i + 1]);
                    i += 2;
                    continue;
                }

                //-------------------------------------------------------------------------------
                // Code spans ("`code`", possibly with multiple backticks and spaces around the
                // content for inline code containing backticks).
                //-------------------------------------------------------------------------------
                if (c == '`')
                {
                    // Code spans are handled before emphasis and links, so their content is never
                    // parsed further.
                    int ticks = CountRun(text, i, '`');
                    int closingTicks = FindRun(text, i + ticks, '`', ticks);
                    if (closingTicks >= 0)
                    {
                        FlushPlain();
                        string code = text.Substring(i + ticks, closingTicks - i - ticks);
                        // One space is stripped from each side only when both are present. "`` `x`
                        // ``" yields "`x`", while "` x`" keeps its leading space.
                        if (code.Length > 1 && code.StartsWith(" ") && code.EndsWith(" "))
                            code = code.Substring(1, code.Length - 2);

                        target.Add(new Run(code) { FontFamily = MonospaceFontFamily, Background = CodeBackground });
                        i = closingTicks + ticks;
                        continue;
                    }

                    // No closing ticks of the same length - take the backticks literally.
                    plain.Append(text, i, ticks);
                    i += ticks;
                    continue;
                }

                //-------------------------------------------------------------------------------
                // Links and images ("[text](url)", "![alt](url)"); "[text][id]" style
                // references are kept as they are because reference definitions are not
                // supported).
                //-------------------------------------------------------------------------------
                if (c == '!' || (c == '[' && !insideHyperlink))
                {
                    // Inside a link label '[' does not start a link, but "![" still creates an
                    // image. A '!' or '[' that does not form a complete link falls through to the
                    // later checks.
                    int startIndex = c == '!' ? i + 1 : i;
                    if (startIndex < text.Length && text[startIndex] == '[' && TryParseLink(text, startIndex, out string label, out string url, out int end))
                    {
                        FlushPlain();
                        if (c == '!')
                        {
                            target.Add(CreateImage(label, url));
                        }
                        else
                        {
                            target.Add(CreateHyperlink(url, label));
                        }
                        i = end;
                        continue;
                    }
                }

                //-------------------------------------------------------------------------------
                // Automatic links ("<https://example.org>").
                //-------------------------------------------------------------------------------
                if (c == '<')
                {
                    // The regexes are anchored with '^', so they are matched against the rest of
                    // the text from this position.
                    string remaining = text.Substring(i);
                    Match autoLink = AutoLinkRegex.Match(remaining);
                    if (autoLink.Success && !insideHyperlink)
                    {
                        FlushPlain();
                        string url = autoLink.Groups[1].Value;
                        // The URL is shown as one Run, so characters such as '_' or '*' in it are
                        // not read as emphasis.
                        target.Add(CreateHyperlink(url, null, url));
                        i += autoLink.Length;
                        continue;
                    }

                    // HTML line breaks - "<br>" is honored instead of being shown literally.
                    Match breakTag = LineBreakTagRegex.Match(remaining);
                    if (breakTag.Success)
                    {
                        FlushPlain();
                        target.Add(new LineBreak());
                        i += breakTag.Length;
                        continue;
                    }
                }

                //-------------------------------------------------------------------------------
                // Bare URLs ("https://example.org") - common in plain text release notes where
                // links are written without any surrounding syntax.
                //-------------------------------------------------------------------------------
                if (!insideHyperlink && (c == 'h' || c == 'H' || c == 'w' || c == 'W') && (i == 0 || !char.IsLetterOrDigit(text[i - 1])))
                {
                    Match bareUrl = BareUrlRegex.Match(text.Substring(i));
                    if (bareUrl.Success)
                    {
                        FlushPlain();
                        string url = bareUrl.Value;
                        target.Add(CreateHyperlink(url.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + url : url, null, url));
                        i += bareUrl.Length;
                        continue;
                    }
                }

                //-------------------------------------------------------------------------------
                // Strong emphasis with emphasis ("***x***"), emphasis ("*x*", "_x_") and strong
                // emphasis ("**x**", "__x__"). Underscore emphasis inside words (like "a_b_c") is
                // not honored to avoid false results in file names and identifiers.
                //-------------------------------------------------------------------------------
                if (c == '*' || c == '_')
                {
                    // Runs longer than three are matched as three; without a close the full run is
                    // kept as text. No run opens before white space, and an underscore may not
                    // open directly after a letter or digit.
                    int runLength = Math.Min(CountRun(text, i, c), 3);
                    bool canOpen = i + runLength < text.Length && !char.IsWhiteSpace(text[i + runLength]) && (c != '_' || i <= 0 || !char.IsLetterOrDigit(text[i - 1]));
                    int closeIndex = canOpen ? FindEmphasisClose(text, i + runLength, c, runLength) : -1;

                    // Requiring a position beyond the run excludes empty emphasis such as
                    // "******".
                    if (closeIndex > i + runLength)
                    {
                        FlushPlain();
                        Span span = runLength == 3 ? (Span)new Bold(new Italic()) : (runLength == 2 ? (Span)new Bold() : new Italic());
                        // For "***" the content goes into the inner Italic, so it ends up both
                        // bold and italic.
                        InlineCollection content = runLength == 3 ? ((Italic)((Bold)span).Inlines.FirstInline).Inlines : span.Inlines;

                        ParseInlines(text.Substring(i + runLength, closeIndex - i - runLength), content);
                        target.Add(span);
                        i = closeIndex + runLength;
                        continue;
                    }

                    // An emphasis run that is not closed is taken literally.
                    plain.Append(text, i, CountRun(text, i, c));
                    i += CountRun(text, i, c);
                    continue;
                }

                //-------------------------------------------------------------------------------
                // Strikethrough ("~~x~~") - a common GitHub-flavored-markdown extension.
                //-------------------------------------------------------------------------------
                if (c == '~' && i + 1 < text.Length && text[i + 1] == '~')
                {
                    int closeIndex = text.IndexOf("~~", i + 2, StringComparison.Ordinal);
                    // Requiring a position beyond i + 2 rejects "~~~~" with nothing between. An
                    // unclosed "~~" falls through and is kept as text.
                    if (closeIndex > i + 2)
                    {
                        FlushPlain();
                        Span span = new Span { TextDecorations = TextDecorations.Strikethrough };
                        ParseInlines(text.Substring(i + 2, closeIndex - i - 2), span.Inlines);
                        target.Add(span);
                        i = closeIndex + 2;
                        continue;
                    }
                }

                //-------------------------------------------------------------------------------
                // Task list checkboxes at the start of list item content - rendered as text
                // marks instead of trying to host native checkbox controls inline.
                //-------------------------------------------------------------------------------
                if (c == '[' && i == 0 && text.Length >= 3 && text[2] == ']' && (text[1] == ' ' || text[1] == 'x' || text[1] == 'X'))
                {
                    plain.Append(text[1] == ' ' ? "☐" : "☑");
                    i += 3;
                    continue;
                }

                plain.Append(c);
                i++;
            }

            FlushPlain();
        }

        //============================================================================================
        // Counts how many times the character c is repeated at the given position.
        //============================================================================================
        private static int CountRun(string text, int start, char c)
        {
            int count = 0;
            while (start + count < text.Length && text[start + count] == c)
                count++;
            return count;
        }

        //============================================================================================
        // Returns the position of the next run of the character that is exactly as long as the
        // given length, at or after the given position, or -1 if there is none.
        //============================================================================================
        private static int FindRun(string text, int start, char c, int length)
        {
            for (int i = start; i < text.Length; i++)
            {
                if (text[i] == c)
                {
                    int count = CountRun(text, i, c);
                    if (count == length)
                        return i;
                    // The whole run is skipped so that a shorter run is never found inside a
                    // longer one. Searching for one backtick in "a ``` b `" skips the triple and
                    // returns the last backtick.
                    i += count - 1;
                }
            }
            return -1;
        }

        //============================================================================================
        // Returns the position of the run that closes the given emphasis run (same length, not
        // preceded by white space and, for underscores, not followed by a letter or digit), or -1.
        // Code spans are skipped because markup characters inside them are never meaningful.
        //============================================================================================
        private static int FindEmphasisClose(string text, int start, char c, int length)
        {
            for (int i = start; i < text.Length; i++)
            {
                if (text[i] == '`')
                {
                    int ticks = CountRun(text, i, '`');
                    int closingTicks = FindRun(text, i + ticks, '`', ticks);
                    // Without a closing run only the backticks themselves are skipped, and the
                    // search goes on after them.
                    i = closingTicks >= 0 ? closingTicks + ticks - 1 : i + ticks - 1;
                    continue;
                }

                if (text[i] == c)
                {
                    int count = CountRun(text, i, c);
                    // An underscore followed by a letter or digit is skipped, so an underscore
                    // inside a word does not close the emphasis.
                    bool underscoreIntraWordClose = c == '_' && i + count < text.Length && char.IsLetterOrDigit(text[i + count]);

                    // text[i - 1] is always in range because the search starts after an opening
                    // run of at least one character. The closer must be exactly as long as the
                    // opener, so "**a*" finds no close.
                    if (!char.IsWhiteSpace(text[i - 1]) && !underscoreIntraWordClose && count == length)
                        return i;

                    i += count - 1;
                }
            }
            return -1;
        }

        //============================================================================================
        // Tries to parse a link or image of the form "[label](url)" starting at the bracket at the
        // given position. On success the label, the url and the position after the link are
        // returned. Nested parentheses inside the url (common in Wikipedia links) are balanced.
        //============================================================================================
        private static bool TryParseLink(string text, int start, out string label, out string url, out int end)
        {
            label = null;
            url = null;
            end = start;

            // Find the closing bracket of the label (brackets inside the label are balanced so
            // that "[a[b]c](url)" yields "a[b]c").
            int depth = 0;
            int closeLabel = -1;
            for (int i = start; i < text.Length; i++)
            {
                // A backslash skips the next character, so "\]" does not close the label.
                if (text[i] == '\\') { i++; continue; }
                if (text[i] == '[') { depth++; continue; }
                if (text[i] == ']') { depth--; if (depth == 0) { closeLabel = i; break; } }
            }
            if (closeLabel < 0 || closeLabel + 1 >= text.Length || text[closeLabel + 1] != '(')
                return false;

            // Find the closing parenthesis of the url (balanced parenthesis like in Wikipedia
            // page names - e.g. (https://en.wikipedia.org/wiki/Page_(Album))).
            depth = 0;
            int closeUrl = -1;
            // The search starts at the '(' itself, which raises depth to 1; the matching ')'
            // brings it back to 0.
            for (int i = closeLabel + 1; i < text.Length; i++)
            {
                if (text[i] == '(') { depth++; continue; }
                if (text[i] == ')') { depth--; if (depth == 0) { closeUrl = i; break; } }
            }
            if (closeUrl < 0)
                return false;

            label = text.Substring(start + 1, closeLabel - start - 1);
            string urlPart = text.Substring(closeLabel + 2, closeUrl - closeLabel - 2).Trim();

            // An optional title may follow the url ('(http://x.example "title")') - only the url part is used.
            int titleSeparator = urlPart.IndexOfAny(new[] { ' ', '\t' });
            // The Trim above guarantees the url does not start with white space. '(a.png "Shot")'
            // gives "a.png".
            if (titleSeparator > 0)
            {
                urlPart = urlPart.Substring(0, titleSeparator);
            }

            url = urlPart.Trim('<', '>');
            end = closeUrl + 1;
            return true;
        }

        //============================================================================================
        // Resolves the given link text against the base address of the document; returns null if
        // the relative link cannot be resolved at all.
        //============================================================================================
        private Uri ResolveUri(string url)
        {
            // An absolute url is used as it is; BaseUri applies only to relative ones.
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri absolute))
                return absolute;

            if (BaseUri != null && Uri.TryCreate(BaseUri, url, out Uri resolvedRelative))
                return resolvedRelative;

            return null;
        }

        //============================================================================================
        // Creates a hyperlink element for the given target. HTTP(S) and mail links can be followed
        // by the default web browser when the user clicks them.
        //============================================================================================
        private Inline CreateHyperlink(string url, string label, string plainLabel = null)
        {
            Uri target = ResolveUri(url);
            // Uri.Scheme is lowercase, so "HTTP:" links pass this check as well. Any other scheme,
            // such as file, is shown as text only.
            if (target == null || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps && target.Scheme != Uri.UriSchemeMailto))
            {
                // Unsupported or unresolvable targets are rendered as plain text - the label
                // (if any) is still parsed so emphasis inside it works.
                Span span = new Span();
                if (label != null)
                    ParseInlines(label, span.Inlines);
                else
                    span.Inlines.Add(new Run(plainLabel ?? url));
                return span;
            }

            Hyperlink hyperlink = new Hyperlink
            {
                NavigateUri = target,
                Foreground = LinkForeground,
                ToolTip = target.ToString()
            };

            if (label != null)
            {
                // The previous value is restored in finally, so nested calls and exceptions leave
                // the flag as it was.
                bool previous = insideHyperlink;
                insideHyperlink = true;
                try
                {
                    ParseInlines(label, hyperlink.Inlines);
                }
                finally
                {
                    insideHyperlink = previous;
                }
            }
            else
            {
                hyperlink.Inlines.Add(new Run(plainLabel ?? url));
            }

            // NavigateUri alone navigates only inside a navigation host; the handler opens the
            // target outside the application.
            hyperlink.Click += (s, e) => OpenInBrowser(target);
            return hyperlink;
        }

        //============================================================================================
        // Creates an image element (release notes frequently contain screenshots). Only absolute
        // (or resolvable relative) HTTP(S) urls are loaded; the alternative text is shown instead
        // otherwise or when the image cannot be created.
        //============================================================================================
        private Inline CreateImage(string alternativeText, string url)
        {
            Uri target = ResolveUri(url);
            // Images load only over http or https; mailto and other schemes show the alternative
            // text.
            if (target == null || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
            {
                return new Run(alternativeText);
            }

            try
            {
                // DownOnly with MaxWidth 720 shrinks wider images to fit but never enlarges
                // smaller ones.
                Image image = new Image
                {
                    Source = new BitmapImage(target),
                    Stretch = Stretch.Uniform,
                    StretchDirection = StretchDirection.DownOnly,
                    MaxWidth = 720,
                    ToolTip = string.IsNullOrEmpty(alternativeText) ? null : alternativeText
                };
                InlineUIContainer imageContainer = new InlineUIContainer(image);
                imageContainer.BaselineAlignment = BaselineAlignment.Bottom;
                return imageContainer;
            }
            catch (Exception)
            {
                return new Run(alternativeText);
            }
        }

        //============================================================================================
        // Opens the given target with the default handler of the operating system (browsers for web
        // pages, mail software for email addresses); failures to do so are ignored because a link
        // the user cannot follow should never crash the application.
        //============================================================================================
        internal static void OpenInBrowser(Uri uri)
        {
            try
            {
                // UseShellExecute lets a URL open with its default handler instead of being
                // started as an executable. AbsoluteUri passes the escaped form.
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            }
            catch (Exception)
            {
                // Intentionally ignored.
            }
        }
    }
}
