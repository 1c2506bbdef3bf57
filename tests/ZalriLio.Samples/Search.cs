/*
 * A class and a method with names found nowhere else, for the session searcher's tests.
 */
namespace ZalriLio.Samples.Search
{
    public class QuokkaLedger
    {
        public int ReconcileQuokkas(int count)
        {
            return count * 2;
        }
    }
}
