/*
 * An extension method on C1FlexGrid that returns at once without changing the grid, next to a
 * shared static list of grids.
 */
using System.Collections.Generic;
using C1.Win.C1FlexGrid;

namespace evdaro.UserInterface
{
    public static class HighDpi
    {
        public static void FixHighDpiFlexGridProblem(this C1.Win.C1FlexGrid.C1FlexGrid grid)
        {
            return;
        }
        static public List<C1.Win.C1FlexGrid.C1FlexGrid> fixedFlexGrids = new List<C1.Win.C1FlexGrid.C1FlexGrid>();
    }
}
