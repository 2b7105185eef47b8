// The tests of the devices and feeds call the program's internal members.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ShowJumping.Timing.Tests")]
