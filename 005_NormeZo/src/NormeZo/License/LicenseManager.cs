/*
 * Validates a product license key through the native Security wrapper, turns it into feature and
 * expiration flags, and tracks trial and service-subscription expiry. State is kept in two places.
 * The registry value at m_registryPath holds the key, optionally followed by "---" and an encoded
 * date. An encrypted per-program storage file holds "|"-separated entries "key---yyyy-MM-dd
 * HH:mm:ss---maxDays---remainingDays". initialize sets the registry path that later saves write to
 * and restores state from both places; assigning LicenseKey revalidates, saves and refreshes the
 * status text. Expiry checks compare the stored remaining-day count with the current one, and the
 * implied licensing date with today, to reject clocks that were set back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Helper;
using NormeZo.Properties;

namespace NormeZo.License
{
    public class LicenseManager
    {
        /// <summary>
        /// Filled from the key's encoded end date, from the stored "ServiceSubscriptionLicense"
        /// entry, or from the online check.
        /// </summary>
        private DateTime m_subscriptionEndDate;
        private readonly string m_prefix;
        private readonly string m_programName;
        private readonly string m_programVersion;
        private readonly string m_storageDir;
        /// <summary>
        /// Written by the LicenseKey setter, initialize and checkSubscriptionInOdoo; read through
        /// IsServiceSubscriptionLicenseValid.
        /// </summary>
        private bool m_isSubscriptionLicenseValid;
        /// <summary>
        /// Flags decoded from the key; FlagTimeUnlimited (0) means no features at all.
        /// </summary>
        private Flags m_flagsLicensed;
        /// <summary>
        /// Mirrors m_flagsLicensed whenever those change and feeds UserString.
        /// </summary>
        private Flags m_flagsUser;
        private Type m_licenseType;
        /// <summary>
        /// Exactly one time flag, or FlagTimeUnlimited, as picked by
        /// extractExpirationModeFromFlags.
        /// </summary>
        private Flags m_expirationMode;
        /// <summary>
        /// Trial expiry for time-limited keys; stays the default DateTime when nothing was stored.
        /// </summary>
        private DateTime m_expirationDate;
        private readonly Odoo.OdooConnector.SubscriptionType m_subscriptionID = Odoo.OdooConnector.SubscriptionType.None;
        private string m_licenseKey = "";
        /// <summary>
        /// Result of the last checkExpirationDate run that reached the date check, returned by
        /// isTimeLimitOk.
        /// </summary>
        private bool m_expirationDateIsOK;
        private string m_userString = "";
        private string m_statusString = "";
        private string m_registryPath = "";
        private int m_maximalDayLimit;
        /// <summary>
        /// Remaining days recorded in storage on the previous run; checkExpirationDate uses it to
        /// spot a count that has grown.
        /// </summary>
        private int m_lastTimeRemainingDays;
        /// <summary>
        /// When true the storage file is written encrypted and is always decrypted on read; when
        /// false it is written as plain text behind a marker prefix.
        /// </summary>
        private readonly bool DoEncrypt = true;

        /// <summary>
        /// constructor
        /// </summary>
        public LicenseManager(string programName, string programVersion, string prefix,
            string storageDir, Odoo.OdooConnector.SubscriptionType subscriptionID)
        {
            m_prefix = prefix;
            m_programName = programName;
            m_programVersion = programVersion;
            m_storageDir = storageDir;
            m_subscriptionID = subscriptionID;
        }

        #region private methods

        private bool isEqualBase(string license)
        {
            return (Security.IsEqualBase(license));
        }

        private Flags getDataFromCode(string license)
        {
            return (Flags)(Security.GetDataFromCode(license));
        }

        private string getSecurityUserString(Flags flag)
        {
            return (Security.CreateBaseString((int)(flag)));
        }
        #endregion // private methods
        #region public executive methods

        public string UserString
        {
            get
            {
                return m_userString;
            }
            private set
            {
                if (value != m_userString)
                {
                    m_userString = value;
                }
            }
        }

        private void updateUserString()
        {
            // With prefix "NZ" and version "3" this gives "NZ3_" followed by the native base
            // string for the current user flags.
            UserString = m_prefix + m_programVersion + "_" + getSecurityUserString(m_flagsUser);
        }

        /// <summary>
        /// Set only by the LicenseKey setter, when a rejected key has a storage entry whose expiry
        /// check fails.
        /// </summary>
        public bool IsAlreadyUsedAndNoLongerValid { get; private set; }

        public Flags LicensedFlags
        {
            get
            {
                return (m_flagsLicensed);
            }
            // Runs only on a real change: it copies the flags into UserFlags, which rebuilds
            // UserString, and recomputes ExpirationMode. Assigning the same flags again does
            // nothing, which is why initialize calls extractExpirationModeFromFlags itself.
            set
            {
                if (value != m_flagsLicensed)
                {
                    m_flagsLicensed = value;
                    UserFlags = LicensedFlags;
                    extractExpirationModeFromFlags(m_flagsLicensed);
                }
            }
        }

        public Flags UserFlags
        {
            get
            {
                return (m_flagsUser);
            }
            set
            {
                if (value != m_flagsUser)
                {
                    m_flagsUser = value;
                    updateUserString();
                }
            }
        }

        public bool IsFullLicense
        {
            get
            {
                return (m_licenseType == Type.FullLicense);
            }
        }

        public bool IsLightLicense
        {
            get
            {
                return (m_licenseType == Type.LightLicense);
            }
        }

        public bool IsLicenseValid
        {
            get
            {
                // True for both light and full licenses.
                return (m_licenseType != Type.Unlicensed);
            }
        }

        public string LicenseKey
        {
            get
            {
                return (m_licenseKey);
            }
            // Does nothing when the key is unchanged. Otherwise it validates the key, sets the
            // flags and type, handles any subscription, then saves and refreshes the derived state
            // in a fixed order.
            set
            {
                if (m_licenseKey == value)
                {
                    return;
                }

                m_licenseKey = value;

                IsAlreadyUsedAndNoLongerValid = false;

                // Passing true accepts a key that has no storage entry yet; a key already in
                // storage is accepted only if its stored expiry still passes.
                if (isEqualBase(value) && isKeyOkayInKeyStorage(value, true))
                {
                    LicensedFlags = getDataFromCode(value);
                    setLicenseType(LicensedFlags.HasFlag(Flags.FlagFullVersion) ? Type.FullLicense : Type.LightLicense);

                    if (LicensedFlags.HasFlag(Flags.FlagServiceSubscription))
                    {
                        SubscriptionEndDate = getServiceSubscriptionEndDateFromCode(value);
                        // Passing the current remaining days as the previous count means the
                        // "count went up" test cannot fail here. Only "already expired" and "clock
                        // set back" can reject the date.
                        if (isExpirationDateValid(SubscriptionEndDate, "Subscription", 365, getRemainingDays(SubscriptionEndDate)))
                        {
                            m_isSubscriptionLicenseValid = true;
                            // This fixed entry name is the one entry that storeTimeLimitedKey lets
                            // be rewritten with a different date.
                            storeTimeLimitedKey("ServiceSubscriptionLicense", SubscriptionEndDate, 365, getRemainingDays(SubscriptionEndDate));
                        }
                        else
                        {
                            m_isSubscriptionLicenseValid = false;
                        }
                    }
                }
                else
                {
                    // The storage check returns false only when the key is found there and its
                    // stored expiry fails. A key that merely fails the native check therefore
                    // leaves this flag false.
                    IsAlreadyUsedAndNoLongerValid = !isKeyOkayInKeyStorage(value, true);

                    // Flag value 0 clears every feature and the time mode.
                    LicensedFlags = Flags.FlagTimeUnlimited;
                    setLicenseType(Type.Unlicensed);
                }

                // Order matters. The key is written to the registry first.
                // createAndSaveExpirationDate then needs ExpirationMode, which was set through
                // LicensedFlags. The status text is built last because it reads the expiry that
                // was just set.
                updateUserString();
                saveBasicLicense();
                createAndSaveExpirationDate();
                setStatusString();
            }
        }

        /// <summary>
        /// Restores license state at startup. It reads the registry value, turns a legacy
        /// "key---encodedDate" value into a storage entry, re-derives flags and type, and checks
        /// subscription and trial expiry offline and, if credentials are given, online.
        /// </summary>
        public void initialize(string registryPath, string userNameOdoo, string passwordOdoo)
        {
            m_registryPath = registryPath;

            // License String laden
            string value = "";
            // A missing value or a failed read leaves the string empty, which later leads to the
            // unlicensed branch.
            try { value = Auxiliary.GetRegistryValue(m_registryPath, "License"); } catch { }

            string value1 = "";
            if (!string.IsNullOrEmpty(value))
            {
                string[] split = value.Split(new string[] { "---" }, StringSplitOptions.None);
                value1 = split[0];
                if (split.Length >= 2)
                {
                    try
                    {
                        // decodeDate throws on a bad checksum or a too-short code. The catch then
                        // reports the error, clears the key through the LicenseKey setter, and
                        // saves an empty key.
                        m_expirationDate = decodeDate(split[1]);
                        if (isEqualBase(value1))
                        {
                            m_licenseKey = value1;
                            LicensedFlags = getDataFromCode(value1);
                            extractExpirationModeFromFlags(LicensedFlags);
                            // Settings.Default.RemainingDays serves as the previous count. If the
                            // key already has a storage entry with a different date,
                            // storeTimeLimitedKey leaves it unchanged.
                            storeTimeLimitedKey(value1, m_expirationDate, calculateMaximalDayLimit(), Settings.Default.RemainingDays);

                            // Rewrites the registry with the bare key and drops the "---" date
                            // suffix, so a later start skips this block.
                            saveBasicLicense();
                        }
                    }
                    catch (Exception)
                    {
                        System.Windows.Forms.MessageBox.Show(Resource.S_LicenseManager_S0005,
                                         Resource.S_LicenseManager_S0006,
                                         System.Windows.Forms.MessageBoxButtons.OK,
                                         System.Windows.Forms.MessageBoxIcon.Hand);
                        value1 = LicenseKey = "";
                        saveBasicLicense();
                    }
                }

                // The storage entry wins over the decoded registry date. With no entry, the
                // expiry, day limit and remaining days are all reset to their defaults.
                fillExpirationValuesFromStorage(value1);
            }

            IsServiceSubscriptionValidAndAlreadyCanceled = false;
            // An empty or rejected value1 takes the unlicensed branch at the end.
            if (isEqualBase(value1))
            {
                m_licenseKey = value1;
                LicensedFlags = getDataFromCode(value1);
                extractExpirationModeFromFlags(LicensedFlags);

                if (LicensedFlags.HasFlag(Flags.FlagFullVersion))
                {
                    // Assigned directly, so none of the LicenseKey setter's saving or status work
                    // runs.
                    m_licenseType = Type.FullLicense;
                }
                else
                {
                    m_licenseType = Type.LightLicense;
                }

                // check subscription, if any
                if (LicensedFlags.HasFlag(LicenseManager.Flags.FlagServiceSubscription) ||
                    isKeyOkayInKeyStorage("ServiceSubscriptionLicense", false))
                {
                    // offline subscription check
                    int value2 = 0;
                    int value3 = 0;
                    // Loads the stored end date straight into m_subscriptionEndDate through the
                    // ref argument.
                    getValuesFromStorage("ServiceSubscriptionLicense", ref m_subscriptionEndDate, ref value2, ref value3);
                    if (isExpirationDateValid(m_subscriptionEndDate, "Subscription", value2, value3) &&
                        isKeyOkayInKeyStorage("ServiceSubscriptionLicense", true))
                    {
                        m_isSubscriptionLicenseValid = true;
                        int remaining = getRemainingDays(SubscriptionEndDate);
                        // Refreshes the stored remaining-day count, so the next start compares
                        // against today's value.
                        storeTimeLimitedKey("ServiceSubscriptionLicense", SubscriptionEndDate, 365, remaining);
                        // Within 14 days of the end, the online service is asked whether the
                        // subscription is still valid.
                        if (remaining <= 14)
                        {
                            // online subscription check only when remaining time is short
                            if (passwordOdoo.Length > 0 && userNameOdoo.Length > 0)
                            {
                                Odoo.OdooConnector oCon = new Odoo.OdooConnector(userNameOdoo, passwordOdoo);

                                Odoo.SubscriptionInfo info = oCon.checkSubscription(m_subscriptionID);
                                if (info.IsSubscriptionValid)
                                {
                                    IsServiceSubscriptionValidAndAlreadyCanceled = true;
                                }
                            }
                            else if (LicensedFlags.HasFlag(LicenseManager.Flags.FlagServiceSubscription)) // Flag from old key, can only be in cancled subscription
                            {
                                IsServiceSubscriptionValidAndAlreadyCanceled = true;
                            }
                        }
                    }
                    else
                    {
                        m_isSubscriptionLicenseValid = false;
                    }
                }
                else if (passwordOdoo.Length > 0 && userNameOdoo.Length > 0)
                {
                    // online subscription check only
                    checkSubscriptionInOdoo(userNameOdoo, passwordOdoo);
                }
            }
            else
            {
                LicensedFlags = Flags.FlagTimeUnlimited;
                m_licenseType = Type.Unlicensed;
            }
            // Time-limited keys get their stored remaining days refreshed first. The license is
            // then revoked if the storage entry is missing or fails its expiry check. For example,
            // a 30-day key whose stored entry shows 0 remaining days ends up unlicensed.
            if (IsTimeLimitedLicense)
            {
                storeTimeLimitedKey(value1, m_expirationDate, calculateMaximalDayLimit(), this.getRemainingDays());

                if (!isKeyOkayInKeyStorage(m_licenseKey, false))
                {
                    LicensedFlags = Flags.FlagTimeUnlimited;
                    m_licenseType = Type.Unlicensed;
                }
            }

            setStatusString();

            // update GUI
            updateUserString();
        }

        /// <summary>
        /// Reverses encodeDate. The first 12 characters hold the ticks text and the rest hold its
        /// checksum, both left-padded with 'X'. The padding is stripped and the CRC16 of the
        /// stripped ticks text is compared with the checksum. A mismatch throws; so does a code
        /// shorter than 12 characters, through Substring.
        /// </summary>
        public DateTime decodeDate(string code)
        {
            string text = code.Substring(0, 12);
            string text2 = code.Substring(12);
            int i;
            for (i = 0; i < text2.Length; i++)
            {
                if (text2[i] != 'X')
                {
                    break;
                }
            }
            text2 = text2.Substring(i);
            for (i = 0; i < text.Length; i++)
            {
                if (text[i] != 'X')
                {
                    break;
                }
            }
            text = text.Substring(i);
            ushort num = (ushort)Helper.Convert32.convertFrom32(text2);
            ushort num2 = Helper.CRC.CRC16S_ushort(Helper.Auxiliary.GetBytes(text));
            if (num != num2)
                throw new Exception("Checksum error");

            long convertedTicks = Helper.Convert32.convertFrom32(text);
            return new DateTime(convertedTicks);
        }

        /// <summary>
        /// Converts the ticks with Convert32.convertInto32 and computes a CRC16 over that unpadded
        /// text. It then left-pads the checksum to 4 and the ticks to 12 with 'X', so decodeDate
        /// can split the result at a fixed position.
        /// </summary>
        public string encodeDate(DateTime date)
        {
            string text = Convert32.convertInto32(date.Ticks);
            string text2 = Convert32.convertInto32(CRC.CRC16S_ushort(Auxiliary.GetBytes(text)));
            int num = 4 - text2.Length;
            for (int i = 0; i < num; i++)
            {
                text2 = text2.Insert(0, "X");
            }
            num = 12 - text.Length;
            for (int i = 0; i < num; i++)
            {
                text = text.Insert(0, "X");
            }
            return string.Format("{0}{1}", text, text2);
        }

        /// <summary>
        /// Writes only the bare key. The legacy "---date" suffix is never written back.
        /// </summary>
        private void saveBasicLicense()
        {
            Helper.Auxiliary.SetRegistryValue(m_registryPath, "License", LicenseKey);
        }

        /// <summary>
        /// Clears the in-memory expiry and rewrites the registry with the bare key.
        /// </summary>
        private void deleteExpirationDate()
        {
            m_expirationDate = new DateTime();
            Helper.Auxiliary.SetRegistryValue(m_registryPath, "License", LicenseKey);
        }

        /// <summary>
        /// Unlicensed and light licenses share one text. Full licenses show either the unlimited
        /// text or the remaining days together with the expiry date.
        /// </summary>
        private void setStatusString()
        {
            if (!IsLicenseValid || IsLightLicense)
            {
                StatusString = Resource.S_LicenseManager_S0001;
            }
            else if (IsLicenseValid)
            {
                if (ExpirationMode == Flags.FlagTimeUnlimited)
                {
                    StatusString = Resource.S_LicenseManager_S0003;
                }
                else
                {
                    StatusString = String.Format(Resource.S_LicenseManager_S0004, getRemainingDays(), m_expirationDate.ToShortDateString());
                }
            }
            else
            {
                StatusString = "???";
            }
        }

        public Type getLicenseType()
        {
            return (m_licenseType);
        }

        public void setLicenseType(Type type)
        {
            m_licenseType = type;
        }

        public bool IsTimeLimitedLicense
        {
            get
            {
                return (ExpirationMode != Flags.FlagTimeUnlimited);
            }
        }

        /// <summary>
        /// The time flags are tested in ascending order and each match overwrites the last, so the
        /// longest one wins. For example, FlagTime030|FlagTime090 yields FlagTime090. With no time
        /// flag the mode stays FlagTimeUnlimited.
        /// </summary>
        private void extractExpirationModeFromFlags(Flags flag)
        {
            ExpirationMode = Flags.FlagTimeUnlimited;
            if (flag.HasFlag(Flags.FlagTime030))
            {
                ExpirationMode = Flags.FlagTime030;
            }
            if (flag.HasFlag(Flags.FlagTime060))
            {
                ExpirationMode = Flags.FlagTime060;
            }
            if (flag.HasFlag(Flags.FlagTime090))
            {
                ExpirationMode = Flags.FlagTime090;
            }
            if (flag.HasFlag(Flags.FlagTime180))
            {
                ExpirationMode = Flags.FlagTime180;
            }
            if (flag.HasFlag(Flags.FlagTime360))
            {
                ExpirationMode = Flags.FlagTime360;
            }
        }

        /// <summary>
        /// A date fails any of three tests. It fails if no full day remains. It fails if the
        /// remaining count has grown past the previous one and beyond the limit. It fails if today
        /// is before the licensing date, which is the expiry minus limit+1 days, at midnight. For
        /// example, with limit 30, a last count of 10 and 40 now, the date fails, while 20 now
        /// passes. A negative last count turns off the growth test.
        /// </summary>
        public static bool isExpirationDateValid(DateTime expirationDate, string marker, int maximalDayLimit, int lastTimeRemainingDays)
        {
            bool isExpirationDateOk = true;
            try
            {
                DateTime today = DateTime.Now;

                int dayAdjust = -(maximalDayLimit + 1);
                // For the default DateTime this subtraction leaves the DateTime range and throws,
                // so an expiry that was never set is reported as invalid.
                DateTime licensingDate = expirationDate.AddDays(dayAdjust);
                licensingDate = licensingDate.AddHours(-licensingDate.Hour);
                licensingDate = licensingDate.AddMinutes(-licensingDate.Minute);
                licensingDate = licensingDate.AddSeconds(-licensingDate.Second);
                licensingDate = licensingDate.AddMilliseconds(-licensingDate.Millisecond);

                int remainingDaysNow = getRemainingDays(expirationDate);

                Trace.WriteLine("LicenseManager.isExpirationDateValid: ***   " + marker + "   ***********************************************************");
                Trace.WriteLine("LicenseManager.isExpirationDateValid: maximal day limit : " + maximalDayLimit);
                Trace.WriteLine("LicenseManager.isExpirationDateValid: licensing day     : " + licensingDate);
                Trace.WriteLine("LicenseManager.isExpirationDateValid: today             : " + today);
                Trace.WriteLine("LicenseManager.isExpirationDateValid: expiration day    : " + expirationDate + " (" + maximalDayLimit + " days)");
                Trace.WriteLine("LicenseManager.isExpirationDateValid: remaining days last time : " + lastTimeRemainingDays);
                Trace.WriteLine("LicenseManager.isExpirationDateValid: remaining days now       : " + remainingDaysNow);

                if (remainingDaysNow <= 0)                              // license is expired
                {
                    isExpirationDateOk = false;
                }
                if (lastTimeRemainingDays >= 0 && remainingDaysNow > lastTimeRemainingDays &&
                    remainingDaysNow > maximalDayLimit)   // if remaining days is raised and is bigger than the maximal limit
                {
                    isExpirationDateOk = false;
                }
                if (today < licensingDate)   // license was set back
                {
                    isExpirationDateOk = false;
                }
            }
            catch (Exception)
            {
                isExpirationDateOk = false;
            }
            Trace.WriteLine("LicenseManager.isExpirationDateValid: isExpirationDateOk returns: " + (isExpirationDateOk ? "ok" : "NOT OK"));
            return (isExpirationDateOk);
        }

        /// <summary>
        /// Unlimited keys pass at once. Otherwise the expiry is checked against the previous
        /// remaining count, and on success the storage entry gets today's count for the next
        /// comparison.
        /// </summary>
        public bool checkExpirationDate()
        {
            if (!IsTimeLimitedLicense)
            {
                Auxiliary.logprint("Lizenzmanager: No time limit");
                return (true);
            }

            bool isExpirationDateOk = true;
            try
            {
                isExpirationDateOk = isExpirationDateValid(m_expirationDate, "Check", calculateMaximalDayLimit(), m_lastTimeRemainingDays);
            }
            catch (Exception)
            {
                isExpirationDateOk = false;
            }

            if (isExpirationDateOk)
            {
                storeTimeLimitedKey(m_licenseKey, m_expirationDate, calculateMaximalDayLimit(), this.getRemainingDays());
            }

            Auxiliary.logprint("License: checkExpirationDate returns: " + (isExpirationDateOk ? "ok" : "NOT OK"));
            m_expirationDateIsOK = isExpirationDateOk;
            return (isExpirationDateOk);
        }

        /// <summary>
        /// Runs only for time-limited keys whose storage entry passes or is missing. An existing
        /// entry's date is reused, so re-entering a key does not restart the trial. A new entry
        /// gets now plus limit+1 days. For example, a 30-day key yields 31 remaining days. The
        /// final check also runs for unlimited keys and returns true for them.
        /// </summary>
        private bool createAndSaveExpirationDate()
        {
            if (this.IsTimeLimitedLicense && isKeyOkayInKeyStorage(m_licenseKey, true))
            {
                if (existsKeyInStorage(m_licenseKey))
                {
                    fillExpirationValuesFromStorage(m_licenseKey);
                }
                else
                {
                    DateTime d = DateTime.Now;
                    d = d.AddDays(calculateMaximalDayLimit() + 1);      // der Tag der Ablauf + 1 Tage
                    m_expirationDate = d;
                }
                storeTimeLimitedKey(m_licenseKey, m_expirationDate, calculateMaximalDayLimit(), this.getRemainingDays());
            }

            return (checkExpirationDate());
        }

        public int getRemainingDays()
        {
            return (getRemainingDays(m_expirationDate));
        }

        /// <summary>
        /// Counts from now to the last millisecond of the expiry day, truncates to whole days and
        /// clamps at 0. A license that ends today therefore has 0 days left, which
        /// isExpirationDateValid treats as expired.
        /// </summary>
        public static int getRemainingDays(DateTime expirationDate)
        {
            DateTime expiration = new DateTime(expirationDate.Year, expirationDate.Month, expirationDate.Day, 23, 59, 59, 999);
            return (Math.Max(0, (int)(new TimeSpan(expiration.Ticks - DateTime.Now.Ticks).TotalDays)));
        }

        /// <summary>
        /// Maps ExpirationMode to its day count; unlimited gives 0.
        /// </summary>
        private int calculateMaximalDayLimit()
        {
            switch (m_expirationMode)
            {
                case Flags.FlagTime030:
                    return 30;
                case Flags.FlagTime060:
                    return 60;
                case Flags.FlagTime090:
                    return 90;
                case Flags.FlagTime180:
                    return 180;
                case Flags.FlagTime360:
                    return 360;

                default:
                    return 0;
            }
        }

        public bool isTimeLimitOk()
        {
            return (m_expirationDateIsOK);
        }

        #endregion // executive methods

        #region public informative methods

        public string StatusString
        {
            get
            {
                return (m_statusString);
            }
            set
            {
                if (m_statusString != value)
                {
                    m_statusString = value;
                }

            }
        }

        /// <summary>
        /// Each feature test checks a single bit of the licensed flags.
        /// </summary>
        public bool IsNetworkLicenseValid
        {
            get
            {
                return ((m_flagsLicensed & Flags.FlagNetwork) == Flags.FlagNetwork);
            }
        }

        public bool IsGameAddon1LicenseValid
        {
            get
            {
                return ((m_flagsLicensed & Flags.FlagGameAddon1) == Flags.FlagGameAddon1);
            }
        }

        public bool IsGameAddon2LicenseValid
        {
            get
            {
                return ((m_flagsLicensed & Flags.FlagGameAddon2) == Flags.FlagGameAddon2);
            }
        }

        public Flags ExpirationMode
        {
            get
            {
                return (m_expirationMode);
            }
            private set
            {
                if (value != m_expirationMode)
                {
                    m_expirationMode = value;
                }
            }
        }

        /// <summary>
        /// Returns the storage entries, or null when the file is missing or unreadable, when its
        /// first line is shorter than 10 characters, or when decryption fails. All lines are joined
        /// without separators before decoding, and the result is split on "|" with empty parts
        /// dropped. Callers treat null as "no entries".
        /// </summary>
        private String[] readStorageContent()
        {
            string fileName = Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%\\Microsoft\\TELDEVEX Storage\\" + m_storageDir + "\\storage");
            string[] lines = null;
            try
            {
                using (System.IO.StreamReader file =
                   new System.IO.StreamReader(fileName))
                {
                    string line = file.ReadLine();
                    if (line == null || line.Length < 10)
                    {
                        file.Close();
                        return null;
                    }

                    System.Text.StringBuilder sb = new StringBuilder();
                    // With DoEncrypt true the file is always decrypted, even if it starts with the
                    // plain-text marker.
                    bool doDecrypt = DoEncrypt || !(line.StartsWith("XXX123___"));
                    while (line != null)
                    {
                        sb.Append(line);
                        line = file.ReadLine();
                    }

                    string str2 = null;
                    if (doDecrypt)
                    {
                        str2 = decodeStorage(sb.ToString());
                    }
                    else
                    {
                        str2 = sb.ToString().Substring(9); // remove the XXX123___
                    }

                    lines = str2.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception e2)
            {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e2.Message);
            }

            return lines;
        }

        private string encodeStorage(string encodedText)
        {
            return Helper.StringCipher.Encrypt(encodedText, "<STORAGE_PASSPHRASE>");
        }

        private string decodeStorage(string plainText)
        {
            return Helper.StringCipher.Decrypt(plainText, "<STORAGE_PASSPHRASE>");
        }

        /// <summary>
        /// Appends "|" after every entry, plus a line break only in plain-text mode. It creates the
        /// directory if needed and overwrites the file. A write error is only traced.
        /// </summary>
        private void writeStorageContent(string[] entries)
        {
            string str = "";
            foreach (string s in entries)
            {
                str = str + s + "|";
                if (!DoEncrypt)
                {
                    str += Environment.NewLine;
                }
            }

            string dir = Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%\\Microsoft\\TELDEVEX Storage\\" + m_storageDir);
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            string fileName = dir + "\\storage";
            try
            {
                using (System.IO.StreamWriter file =
                   new System.IO.StreamWriter(fileName))
                {
                    string encText = null;
                    if (DoEncrypt)
                    {
                        encText = encodeStorage(str);
                    }
                    else
                    {
                        encText = "XXX123___" + str;
                    }

                    file.Write(encText);
                    file.Close();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }

        /// <summary>
        /// Read-modify-write of a single entry. If the key exists with the same date, its limit and
        /// remaining days are replaced. If it exists with a different date, nothing is written,
        /// except for the subscription entry. A missing key is appended. Unreadable storage starts
        /// a fresh list, so writing then replaces the file.
        /// </summary>
        private void storeTimeLimitedKey(string key, DateTime expirationDate, int maximalDayLimit, int remainingDays)
        {
            string strDate = expirationDate.ToString("yyyy-MM-dd HH:mm:ss");
            string value = string.Format("{0}---{1}---{2}---{3}", key, strDate, maximalDayLimit, remainingDays);
            try
            {
                string[] lines = readStorageContent();
                bool keyFound = false;
                if (lines != null)
                {
                    for (int i = 0; i < lines.Length; i++)
                    {
                        string[] split = lines[i].Split(new string[] { "---" }, StringSplitOptions.None);
                        if (key.Equals(split[0]))
                        {
                            if (!strDate.Equals(split[1]) && key != "ServiceSubscriptionLicense")
                            {
                                return; // no change allowed
                            }
                            lines[i] = value;
                            keyFound = true;
                            break;
                        }
                    }
                }
                else
                {
                    lines = new string[0];
                }

                if (!keyFound)
                {
                    List<string> myList = new List<string>(lines);
                    myList.Add(value);
                    lines = myList.ToArray();
                }

                writeStorageContent(lines);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }

        private bool existsKeyInStorage(string key)
        {
            try
            {
                string[] lines = readStorageContent();
                if (lines == null)
                {
                    return false;
                }

                foreach (string line in lines)
                {
                    string[] split = line.Split(new string[] { "---" }, StringSplitOptions.None);
                    if (key.Equals(split[0]))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }

            return false;
        }

        private void fillExpirationValuesFromStorage(string key)
        {
            getValuesFromStorage(key, ref m_expirationDate, ref m_maximalDayLimit, ref m_lastTimeRemainingDays);
        }

        /// <summary>
        /// The outputs are reset first, so a missing key or unreadable storage yields the default
        /// DateTime, 0 and 0. Older three-field entries use the day limit as the previous remaining
        /// count. A parse error is traced, and any field not yet parsed keeps its reset value.
        /// </summary>
        private void getValuesFromStorage(string key, ref DateTime expirationDate, ref int maximalDayLimit, ref int lastTimeRemainingDays)
        {
            expirationDate = new DateTime();
            maximalDayLimit = 0;
            lastTimeRemainingDays = 0;

            try
            {
                string[] lines = readStorageContent();
                if (lines == null)
                {
                    return;
                }

                foreach (string line in lines)
                {
                    string[] split = line.Split(new string[] { "---" }, StringSplitOptions.None);
                    if (key.Equals(split[0]))
                    {
                        DateTime expirationDate1 = DateTime.ParseExact(split[1], "yyyy-MM-dd HH:mm:ss",
                                                      System.Globalization.CultureInfo.InvariantCulture);
                        expirationDate = expirationDate1;
                        maximalDayLimit = int.Parse(split[2]);
                        if (split.Length > 3)
                        {
                            lastTimeRemainingDays = int.Parse(split[3]);
                        }
                        else
                        {
                            lastTimeRemainingDays = maximalDayLimit;
                        }
                        Trace.WriteLine(String.Format("getValuesFromStorage 100 : ExpirationDate={0}, remainingDays={1}, maximalDays={2}",
                            expirationDate, lastTimeRemainingDays, maximalDayLimit));
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }

        /// <summary>
        /// The first entry with a matching key decides, using isExpirationDateValid with that
        /// entry's stored limit and remaining days. If the key is not found, the storage is
        /// unreadable, or any line up to the match fails to parse, the result is
        /// isOkayIfNotInStorage.
        /// </summary>
        private bool isKeyOkayInKeyStorage(string key, bool isOkayIfNotInStorage)
        {
            try
            {
                string[] lines = readStorageContent();
                if (lines == null)
                {
                    Trace.WriteLine("LicenseManager.isKeyOkayInKeyStorage 999 3 : no entries : return " + isOkayIfNotInStorage.ToString());
                    return isOkayIfNotInStorage;
                }

                foreach (string line in lines)
                {
                    string[] split = line.Split(new string[] { "---" }, StringSplitOptions.None);
                    DateTime expirationDate = DateTime.ParseExact(split[1], "yyyy-MM-dd HH:mm:ss",
                                                  System.Globalization.CultureInfo.InvariantCulture);
                    if (key.Equals(split[0]))
                    {
                        if (isExpirationDateValid(expirationDate, "storage", int.Parse(split[2]), int.Parse(split[3])))
                        {
                            Trace.WriteLine("LicenseManager.isKeyOkayInKeyStorage 999 1 : expiration is OK : return TRUE");
                            return true;
                        }
                        else
                        {
                            Trace.WriteLine("LicenseManager.isKeyOkayInKeyStorage 999 2 : expiration is NOT OK : return FALSE");
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }

            Trace.WriteLine("LicenseManager.isKeyOkayInKeyStorage 999 9 : key not found : return " + isOkayIfNotInStorage.ToString());
            return isOkayIfNotInStorage;
        }
        #endregion // public methods

        /// <summary>
        /// Validity and end date come straight from the online result. The subscription entry is
        /// stored only when the service says valid and the end date also passes the local expiry
        /// check.
        /// </summary>
        internal void checkSubscriptionInOdoo(string username, string password)
        {
            Odoo.OdooConnector oCon = new Odoo.OdooConnector(username, password);

            Odoo.SubscriptionInfo info = oCon.checkSubscription(m_subscriptionID);

            m_isSubscriptionLicenseValid = info.IsSubscriptionValid;
            SubscriptionEndDate = info.SubscriptionEndDate;
            if (m_isSubscriptionLicenseValid && isExpirationDateValid(SubscriptionEndDate, "Subscription", 365, getRemainingDays(SubscriptionEndDate)))
            {
                storeTimeLimitedKey("ServiceSubscriptionLicense", SubscriptionEndDate, 365, getRemainingDays(SubscriptionEndDate));
            }
        }

        /// <summary>
        /// The native value is read as decimal YYMMDD. The last two digits are the day, the next
        /// two the month, and the rest the years after 2000. An impossible day or month makes the
        /// DateTime constructor throw.
        /// </summary>
        private DateTime getServiceSubscriptionEndDateFromCode(string license)
        {
            int date = Security.GetSubscriptionEndDateDataFromCode(license);

            int days = date % 100;
            date /= 100;
            int month = date % 100;
            int year = date / 100;
            DateTime sed = new DateTime(2000 + year, month, days);

            return sed;
        }

        public bool IsServiceSubscriptionValidAndAlreadyCanceled { get; private set; }
        public bool IsServiceSubscriptionLicenseValid { get { return m_isSubscriptionLicenseValid; } }
        public DateTime SubscriptionEndDate { get { return m_subscriptionEndDate; } private set { m_subscriptionEndDate = value; } }
        public Odoo.OdooConnector.SubscriptionType SubscriptionID { get; private set; }

        /// <summary>
        /// Bit flags combined into the value decoded from a key. The time flags are single bits,
        /// and only the highest one present sets ExpirationMode.
        /// </summary>
        public enum Flags
        {
            FlagTimeUnlimited = 0,
            FlagGameAddon1 = 1,
            FlagNetwork = 2,
            FlagGameAddon2 = 4,

            FlagFullVersion = 0x8,
            FlagServiceSubscription = 0x10,

            FlagTime030 = 0x8000,
            FlagTime060 = 0x10000,
            FlagTime090 = 0x20000,
            FlagTime180 = 0x40000,
            FlagTime360 = 0x80000,

            FlagMax = 0xE1780
        }

        public enum Type
        {
            Unlicensed,
            LightLicense,
            FullLicense
        }
    }
}
