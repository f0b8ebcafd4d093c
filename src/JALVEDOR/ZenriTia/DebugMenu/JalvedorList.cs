/*
 * Holds a fixed table from numeric id to display name, filled once in the constructor; the ids are
 * sparse, so entries are looked up by key rather than by position.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.DebugMenu
{
public class JalvedorList
{
  public Dictionary<int, string> Names { get; private set; }

  public JalvedorList()
  {
    // Add throws ArgumentException on a repeated id, so each new entry needs an unused key; the
    // order of insertion has no effect on lookups.
    Names = new Dictionary<int, string>();
    Names.Add(1, "Tester01");
    Names.Add(2, "Tester02");
    Names.Add(3, "Tester03");
    Names.Add(7, "Tester07");
    Names.Add(9, "Tester09");
    Names.Add(8, "Tester08");
    Names.Add(10, "Tester10");
    Names.Add(12, "Tester12");
    Names.Add(13, "Tester13");
    Names.Add(14, "Tester14");
    Names.Add(16, "Tester16");
    Names.Add(17, "Tester17");
    Names.Add(18, "Tester18\t");
    Names.Add(20, "Tester20");
    Names.Add(21, "Tester21");
    Names.Add(23, "Tester23");
    Names.Add(38, "Tester38");
    Names.Add(39, "Tester39");
    Names.Add(46, "Tester46");
    Names.Add(51, "Tester51");
    Names.Add(55, "Tester55");
    Names.Add(60, "Tester60");
    Names.Add(95, "Tester95");
  }

}
}
