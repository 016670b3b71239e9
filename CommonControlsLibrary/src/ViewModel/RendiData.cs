/*
 * Plain records that pair a short code with a name, one for device manufacturers and one for
 * categories.
 */
namespace CommonControlsLibrary.ViewModel
{
    public class DevicesManufacturer
    {
        public short Code { get; set; }

        public string DisplayName { get; set; }
    }

    public class Category
    {
        public short Code { get; set; }
        
        public string CategoryName { get; set; }
    }
}
