// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the
// client's settings that the configuration data depends on.
namespace Privevex.Noah.BusinessAPI
{
    public partial class BusinessAPI
    {
        /// <summary>The client's region (a locale id such as 1033); it chooses the default patient fields.</summary>
        public int RegionID { get; set; }
    }
}
