// Stand-in for the PBX client library, written for this project (not the maker's code).
// Global configuration: the default ids, free config items (section, key, name -> value) and
// the mail settings.
using System;
using System.Globalization;

namespace SWConfigDataClientLib.Proxies.GlobalConfig
{
    public class GlobalConfigItems
    {
        private readonly LibManager owner;

        internal GlobalConfigItems(LibManager owner, int locationId, int adminProfileId)
        {
            this.owner = owner;
            DefautLocationID = locationId;
            DefaultAdminProfileID = adminProfileId;
        }

        // Spelled as the callers spell it.
        public int DefautLocationID { get; private set; }
        public int DefaultAdminProfileID { get; private set; }

        // The item as a number, or defaultValue when it is missing or not a number.
        public int ReadGlobalConfigIntItem(string section, string key, string name, int defaultValue)
        {
            owner.CheckSignIn();
            string value = PbxStore.ReadConfigItem(section, key, name);
            int result;
            if (value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        // Saves the item at once.
        public void WriteGlobalConfigItem(string section, string key, string name, string value)
        {
            owner.CheckSignIn();
            PbxStore.WriteConfigItem(section, key, name, value);
        }
    }

    // A copy of the mail settings; a value whose IsXxxNull is true throws when read.
    public class GlobalConfigEntry
    {
        internal string mailServer;
        internal int? smtpPort;
        internal string smtpUser;
        internal bool? useSmtpAuthentication;
        internal bool? smtpWithTls;
        internal string voiceMailSenderAddress;

        public bool IsMailServerNull { get { return mailServer == null; } }
        public bool IsSmtpPortNull { get { return !smtpPort.HasValue; } }
        public bool IsSMTPUserNull { get { return smtpUser == null; } }
        public bool IsUseSMTPAuthenticationNull { get { return !useSmtpAuthentication.HasValue; } }
        public bool IsSmtpWithTlsNull { get { return !smtpWithTls.HasValue; } }
        public bool IsVoiceMailSenderAddressNull { get { return voiceMailSenderAddress == null; } }

        public string MailServer { get { return NotNull(mailServer, "MailServer"); } }
        public int SmtpPort { get { return NotNull(smtpPort, "SmtpPort").Value; } }
        public string SMTPUser { get { return NotNull(smtpUser, "SMTPUser"); } }
        public bool UseSMTPAuthentication { get { return NotNull(useSmtpAuthentication, "UseSMTPAuthentication").Value; } }
        public bool SmtpWithTls { get { return NotNull(smtpWithTls, "SmtpWithTls").Value; } }
        public string VoiceMailSenderAddress { get { return NotNull(voiceMailSenderAddress, "VoiceMailSenderAddress"); } }

        private static T NotNull<T>(T value, string name)
        {
            if (value == null)
                throw new InvalidOperationException("The value of " + name + " is null.");
            return value;
        }
    }
}
