using System;
using System.Configuration;

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// The program's licence settings, kept in the appSettings of its configuration file.
    /// </summary>
    public static class CustomerSettings
    {
        private static readonly Configuration m_objConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        public static string ProductID => Get(nameof(ProductID));

        /// <summary>
        /// The page where a user asks for an activation code.
        /// </summary>
        public static string RegisterRequest => Get(nameof(RegisterRequest));

        /// <summary>
        /// The licence server's address, to which the activation code is appended.
        /// </summary>
        public static string ValidateLicense => Get(nameof(ValidateLicense));

        public static string ActivationCode { get => Get(nameof(ActivationCode)); set => Set(nameof(ActivationCode), value); }
        public static string DomainName { get => Get(nameof(DomainName)); set => Set(nameof(DomainName), value); }
        public static long OrderID { get => Convert.ToInt64(Get(nameof(OrderID))); set => Set(nameof(OrderID), value.ToString()); }
        public static long OrderDetailsID { get => Convert.ToInt64(Get(nameof(OrderDetailsID))); set => Set(nameof(OrderDetailsID), value.ToString()); }
        public static long Certserialnumber { get => Convert.ToInt64(Get(nameof(Certserialnumber))); set => Set(nameof(Certserialnumber), value.ToString()); }

        /// <summary>
        /// Writes the changed settings back to the configuration file.
        /// </summary>
        public static void SaveChanges()
        {
            m_objConfig.Save(ConfigurationSaveMode.Modified);
        }

        private static string Get(string p_strKey)
        {
            return m_objConfig.AppSettings.Settings[p_strKey].Value;
        }

        private static void Set(string p_strKey, string p_strValue)
        {
            m_objConfig.AppSettings.Settings[p_strKey].Value = p_strValue;
        }
    }
}
