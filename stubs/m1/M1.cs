// Stand-in for the product's licence check (class M1): the real check cannot be had here, so
// this one never finds a licence and the output always carries the demo watermark.
namespace m1
{
    /// <summary>
    /// The licence check for one product. V() always answers "not licensed"; no key, setting or
    /// environment variable changes that.
    /// </summary>
    public class M1
    {
        /// <summary>
        /// The arguments are taken as the caller passes them and do not change the answer.
        /// </summary>
        public M1(string product, int first, int last)
        {
        }

        /// <summary>
        /// Returns "0", which the caller reads (Convert.ToInt32) as not licensed: only 2 or 3
        /// count as licensed.
        /// </summary>
        public string V()
        {
            return "0";
        }
    }
}
