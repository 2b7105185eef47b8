using System.IO;
using C1.WPF.Excel;
using evdaro.Tests.Entity;
using ShowJumping.Timing.Competition;
using Entity = evdaro.Application.Entity;

namespace ShowJumping.Timing.Tests.ImportExport
{
    /// <summary>The program's database context on a temporary SQLite file, and files made for a test.</summary>
    internal static class Files
    {
        public static DatabaseContext OpenDatabase()
        {
            foreach (var assembly in new[] { typeof(Entity.DatabaseContext).Assembly, typeof(RoundSettings).Assembly, typeof(Round).Assembly })
                WpfNamesOnMono.Register(assembly);
            Entity.DatabaseContext.Settings.ConnectionType = Entity.DatabaseContext.DatabaseConnectionTypes.SQLiteLocalFile;
            return Entity.DatabaseContext.LoadOrCreate<DatabaseContext>(Temp(".sqlite"));
        }

        public static string Temp(string extension) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);

        /// <summary>A first sheet with the given rows (row 0 is the header row), saved under fileName.</summary>
        public static string Sheet(string fileName, params object[][] rows)
        {
            var book = new C1XLBook();
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    book.Sheets[0][r, c].Value = rows[r][c];
            book.Save(fileName);
            return fileName;
        }

        public static XLSheet Read(string fileName)
        {
            var book = new C1XLBook();
            book.Load(fileName);
            return book.Sheets[0];
        }
    }
}
