// Stand-in for the ActiveLock 3.5 and 3.6 .NET licensing libraries (third-party assemblies that
// can't be had). It holds the members the licence check in AmazonS3Transfer.4.cs uses and always
// refuses: Acquire finds no licence and grants no trial, whatever the settings, files or date.
using System;

namespace ActiveLock3_5NET
{
    public class IActiveLock
    {
        public enum ALLockTypes { lockExternalIP }
        public enum LicStoreType { alsFile }
        public enum ALTrialTypes { trialDays }
        public enum ALTrialHideTypes { trialRegistryPerUser }
    }

    public interface _IActiveLock
    {
        string SoftwareName { get; set; }
        string SoftwareVersion { get; set; }
        IActiveLock.ALLockTypes LockType { get; set; }
        string SoftwareCode { get; set; }
        IActiveLock.LicStoreType KeyStoreType { get; set; }
        string KeyStorePath { get; set; }
        string AutoRegisterKeyPath { get; set; }
        string SoftwarePassword { get; set; }
        string UniqueID { get; set; }
        IActiveLock.ALTrialTypes TrialType { get; set; }
        IActiveLock.ALTrialHideTypes TrialHideType { get; set; }
        int TrialLength { get; set; }
        string RegisteredDate { get; }
        string RegisteredUser { get; }
        string ExpirationDate { get; }
        void Init(string appPath, ref string autoLicString);
        void ResetTrial();
        void Acquire(ref string strMsg);
        string get_InstallationCode(string user, object licenseKey);
    }

    public class Globals
    {
        public _IActiveLock NewInstance()
        {
            return new Lock();
        }

        class Lock : _IActiveLock
        {
            public string SoftwareName { get; set; }
            public string SoftwareVersion { get; set; }
            public IActiveLock.ALLockTypes LockType { get; set; }
            public string SoftwareCode { get; set; }
            public IActiveLock.LicStoreType KeyStoreType { get; set; }
            public string KeyStorePath { get; set; }
            public string AutoRegisterKeyPath { get; set; }
            public string SoftwarePassword { get; set; }
            public string UniqueID { get; set; }
            public IActiveLock.ALTrialTypes TrialType { get; set; }
            public IActiveLock.ALTrialHideTypes TrialHideType { get; set; }
            public int TrialLength { get; set; }
            public string RegisteredDate { get { throw Refusal.NoLicence(SoftwareName); } }
            public string RegisteredUser { get { throw Refusal.NoLicence(SoftwareName); } }
            public string ExpirationDate { get { throw Refusal.NoLicence(SoftwareName); } }

            public void Init(string appPath, ref string autoLicString)
            {
                // No key file is read: no key is accepted.
            }

            // There is no trial to reset.
            public void ResetTrial()
            {
            }

            public void Acquire(ref string strMsg)
            {
                throw Refusal.NoLicence(SoftwareName);
            }

            /// <summary>
            /// This stub throws for every user, unlike ActiveLock, which returns the installation
            /// code a user sends to get a licence key.
            /// </summary>
            public string get_InstallationCode(string user, object licenseKey)
            {
                throw Refusal.NoLicence(SoftwareName);
            }
        }
    }

    static class Refusal
    {
        public static Exception NoLicence(string software)
        {
            return new InvalidOperationException("No valid licence for " + software + " and no trial period.");
        }
    }
}

namespace ActiveLock3_6NET
{
    public class IActiveLock
    {
        public enum ALLockTypes { lockBIOS }
        public enum LicStoreType { alsFile }
        public enum ALTrialTypes { trialDays }
        public enum ALTrialHideTypes { trialRegistryPerUser }
    }

    public interface _IActiveLock
    {
        string SoftwareName { get; set; }
        string SoftwareVersion { get; set; }
        IActiveLock.ALLockTypes LockType { get; set; }
        string SoftwareCode { get; set; }
        IActiveLock.LicStoreType KeyStoreType { get; set; }
        string KeyStorePath { get; set; }
        string AutoRegisterKeyPath { get; set; }
        string SoftwarePassword { get; set; }
        string UniqueID { get; set; }
        IActiveLock.ALTrialTypes TrialType { get; set; }
        IActiveLock.ALTrialHideTypes TrialHideType { get; set; }
        int TrialLength { get; set; }
        string RegisteredDate { get; }
        void Init(string appPath, ref string autoLicString);
        void ResetTrial();
        void Acquire(ref string strMsg, ref string remainingTrialDays, ref string remainingTrialRuns,
            ref string trialLength, ref string usedDays, ref string expirationDate, ref string registeredUser,
            ref string registeredLevel, ref string licenseClass, ref string maxCount, ref string licenseFileType,
            ref string licenseType, ref string usedLockType);
        string get_InstallationCode(string user, object licenseKey);
    }

    public class Globals
    {
        public _IActiveLock NewInstance()
        {
            return new Lock();
        }

        class Lock : _IActiveLock
        {
            public string SoftwareName { get; set; }
            public string SoftwareVersion { get; set; }
            public IActiveLock.ALLockTypes LockType { get; set; }
            public string SoftwareCode { get; set; }
            public IActiveLock.LicStoreType KeyStoreType { get; set; }
            public string KeyStorePath { get; set; }
            public string AutoRegisterKeyPath { get; set; }
            public string SoftwarePassword { get; set; }
            public string UniqueID { get; set; }
            public IActiveLock.ALTrialTypes TrialType { get; set; }
            public IActiveLock.ALTrialHideTypes TrialHideType { get; set; }
            public int TrialLength { get; set; }
            public string RegisteredDate { get { throw ActiveLock3_5NET.Refusal.NoLicence(SoftwareName); } }

            public void Init(string appPath, ref string autoLicString)
            {
                // No key file is read: no key is accepted.
            }

            // There is no trial to reset.
            public void ResetTrial()
            {
            }

            public void Acquire(ref string strMsg, ref string remainingTrialDays, ref string remainingTrialRuns,
                ref string trialLength, ref string usedDays, ref string expirationDate, ref string registeredUser,
                ref string registeredLevel, ref string licenseClass, ref string maxCount, ref string licenseFileType,
                ref string licenseType, ref string usedLockType)
            {
                throw ActiveLock3_5NET.Refusal.NoLicence(SoftwareName);
            }

            /// <summary>
            /// This stub throws for every user, unlike ActiveLock, which returns an installation
            /// code for requesting a key.
            /// </summary>
            public string get_InstallationCode(string user, object licenseKey)
            {
                throw ActiveLock3_5NET.Refusal.NoLicence(SoftwareName);
            }
        }
    }
}
