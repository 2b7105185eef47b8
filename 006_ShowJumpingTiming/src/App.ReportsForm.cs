// The smallest form of App (App.cs) that the reports need, until App.cs joins the build: the
// folders and the database the reports read, and whether the program runs with demo data. When
// App.cs is built, this file goes (its Compile line in the project's Reports group).
namespace ShowJumping.Timing
{
    public class App : System.Windows.Application
    {
        public string ExportsPath { get; set; }

        public string ReportsPath { get; set; }

        public ShowJumping.Timing.Competition.DatabaseContext Database { get; set; }

        /// <summary>The program runs with demo data (no licence): reports allow no exports.</summary>
        public bool StartWithDemoData { get; set; }
    }
}

// Named by the reports' using lines; its classes (src/Communication) join with App.cs.
namespace ShowJumping.Timing.Communication
{
}
