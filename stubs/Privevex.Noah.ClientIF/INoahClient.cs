// Stand-in for Privevex.Noah.ClientIF, the client API of the local Noah client service (a host
// program not in the files): the kinds of Noah applications and the calls a connected application
// makes to the service. NoahClient.cs does the service's work.
namespace Privevex.Noah.ClientIF
{
    public enum NoahAppType
    {
        ntAnyNoahApp,
        ntPatientManager,
        ntExamPlacer,
        ntUserManager,
        ntNetPerfDisplay,
        ntInstaller
    }

    public interface INoahClient
    {
        /// <summary>Registers an application; false when it is registered already.</summary>
        bool RegisterNoahApp(int instanceID, string companyName, string appName, NoahAppType appType, string exeFullPath, string exeStartIn, string cmdLineArgs);

        /// <summary>Makes a registered application the preferred one of its type; with onlyPreferredIfNoPreferred
        /// only when no application of that type is preferred yet.</summary>
        void SetPreferredNoahApp(int instanceID, string companyName, string appName, NoahAppType appType, string exeFullPath, bool onlyPreferredIfNoPreferred);

        /// <summary>Lets modules set the current patient, or not.</summary>
        void ModulesCanSetPatient(int instanceID, bool canSetPatient);

        /// <summary>Sets the network performance threshold at which the client starts the network tool; -1 never starts it.</summary>
        void SetNetPerfThreshold(int instanceID, int threshold);

        /// <summary>Removes a registered application; false when it is not registered.</summary>
        bool UnregisterNoahApp(int instanceID, string companyName, string appName);
    }
}
