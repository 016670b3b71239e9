/*
 * Pairs an integer ID with a display name.
 */
namespace CommonControlsLibrary.ViewModel
{
    public class SessionDateType
    {
        public int ID { get; set; }
        
        public string DisplayName { get; set; }
    }
}
