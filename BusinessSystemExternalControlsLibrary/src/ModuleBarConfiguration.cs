using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BusinessSystemExternalControlsLibrary.Implementation;

namespace BusinessSystemExternalControlsLibrary
{
    /// <summary>
    /// One user's module bar settings: the modules' positions and order type, kept in the business system settings file.
    /// </summary>
    public class ModuleBarConfiguration : BusinessSystemSettings
    {
        private readonly string _userName;

        public ModuleBarConfiguration(string userName)
            : base(userName)
        {
            _userName = userName;
        }

        /// <summary>
        /// The user's module elements ordered by position; the user's modules node is made on first use.
        /// </summary>
        public List<XElement> GetSortedModules()
        {
            if (!GetModulesByUserName().Any())
            {
                CreateModulesNode(_userName);
            }
            return GetModules().OrderBy(m => int.Parse(m.Attribute("Position").Value)).ToList();
        }

        /// <summary>
        /// True when the user has ordered the modules by hand.
        /// </summary>
        public bool IsUserDefined()
        {
            XElement modules = GetModulesByUserName().FirstOrDefault();
            return modules != null && modules.Attribute("OrderType") != null && modules.Attribute("OrderType").Value == ModuleOrderType.UserDefined.ToString();
        }
    }
}
