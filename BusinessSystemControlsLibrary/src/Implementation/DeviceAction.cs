using Action = Privevex.Noah.BusinessAPI.Action;

namespace BusinessSystemControlsLibrary.Implementation
{
    /// <summary>A device of the patient as the devices view shows it, with the action it was read from.</summary>
    public class DeviceAction
    {
        public DeviceAction(string typeName, string serialNumber, Action action)
        {
            TypeName = typeName;
            SerialNumber = serialNumber;
            Action = action;
        }

        public string TypeName { get; private set; }

        public string SerialNumber { get; private set; }

        public Action Action { get; private set; }
    }
}
