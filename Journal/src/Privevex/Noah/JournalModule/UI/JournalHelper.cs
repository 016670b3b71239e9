using System;
using Privevex.Noah.JournalModule.Logic;
using BusinessSystemExternalControlsLibrary.Implementation;

namespace Privevex.Noah.JournalModule.UI
{
    public class JournalHelper
    {
        /// <summary>
        /// Returns the Patient gender in a appropriate word
        /// </summary>
        /// <param name="sex">short</param>
        /// <returns>string</returns>
        public static string GetGender(short sex)
        {  
            switch (sex)
            {
                case ((short)EnumSex.Male):
                    return DefaultConfigurationData.GetResourceByName("journal_male");
                case (short)EnumSex.Female:
                    return DefaultConfigurationData.GetResourceByName("journal_female");
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the calculated age of the patient based on the birthdate
        /// </summary>
        /// <param name="birthDate">DateTime</param>
        /// <returns>int</returns>
        public static int CalculateAge(DateTime birthDate)
        {
            DateTime today = DateTime.Today; //Getting the current date
            int age = today.Year - birthDate.Year;

            if (today.Month < birthDate.Month)
                age--;
            else if (today.Month == birthDate.Month && today.Day < birthDate.Day)
                age--;

            return age;
        }
    }
}
