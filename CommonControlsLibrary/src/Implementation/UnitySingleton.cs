using Microsoft.Practices.Unity;

namespace CommonControlsLibrary.Implementation
{
    /// <summary>
    /// The process's one Unity container, where the program registers and resolves its services.
    /// </summary>
    public class UnitySingleton
    {
        private static readonly UnitySingleton instance = new UnitySingleton();

        private UnitySingleton()
        {
            Container = new UnityContainer();
        }

        public static UnitySingleton Instance
        {
            get { return instance; }
        }

        public IUnityContainer Container { get; private set; }
    }
}
