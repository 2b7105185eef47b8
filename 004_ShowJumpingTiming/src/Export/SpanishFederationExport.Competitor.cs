using System.Collections.Generic;
using C1.WPF.Excel;
using ShowJumping.Timing.Competition;

namespace ShowJumping.Timing.Export
{
    public partial class SpanishFederationExport
    {
        /// <summary>
        /// One result row: the horse and rider columns under the constant headers of row 12 (A to
        /// E and H; category, sex and breeder are not kept and stay empty), then the rounds from J.
        /// </summary>
        private void ExportCompetitor(XLSheet sheet, List<Round> rounds, int row, ClassCompetitor competitor)
        {
            new XLCellRange(sheet, "A" + row).Value = FakeTekst(competitor.Horse?.HeadNr ?? "");
            new XLCellRange(sheet, "B" + row).Value = FakeTekst(competitor.Horse?.Name ?? "");
            new XLCellRange(sheet, "C" + row).Value = FakeTekst(competitor.Rider != null ? $"{competitor.Rider.Firstname} {competitor.Rider.Lastname}" : "");
            new XLCellRange(sheet, "D" + row).Value = FakeTekst(competitor.Rider?.Code ?? "");
            new XLCellRange(sheet, "E" + row).Value = FakeTekst(competitor.Rider?.License ?? "");
            new XLCellRange(sheet, "H" + row).Value = FakeTekst(competitor.Horse?.Owner ?? "");
            ExportRoundCompetitors(sheet, rounds, row, competitor);
        }
    }
}
