// The exceptions that the business server and the module host raise to their clients.
namespace Privevex.Noah.Exceptions
{
    using System;

    /// <summary>The module is running already.</summary>
    public class Noah_E_Module_Already_LaunchedException : Exception
    {
        public Noah_E_Module_Already_LaunchedException(string message) : base(message) { }
    }

    /// <summary>Another module of the same type is running already.</summary>
    public class Noah_E_Module_OfSameType_Already_LaunchedException : Exception
    {
        public Noah_E_Module_OfSameType_Already_LaunchedException(string message) : base(message) { }
    }

    /// <summary>The action was removed before.</summary>
    public class Noah_E_Action_Already_RemovedException : Exception
    {
        public Noah_E_Action_Already_RemovedException(string message) : base(message) { }
    }

    /// <summary>The action could not be removed.</summary>
    public class Noah_E_Action_Not_RemovedException : Exception
    {
        public Noah_E_Action_Not_RemovedException(string message) : base(message) { }
    }

    /// <summary>The action could not be purged.</summary>
    public class Noah_E_Action_Not_PurgedException : Exception
    {
        public Noah_E_Action_Not_PurgedException(string message) : base(message) { }
    }
}
