/*
 * Holds a user's numeric ID and user name as settable properties.
 */
namespace CommonControlsLibrary.ViewModel
{
    public class NoahUser
    {
        public int ID { get; set; }
        public string UserName { get; set; }
    }
}
