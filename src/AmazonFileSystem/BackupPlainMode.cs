/*
 * Maps two enums to and from fixed display strings and holds bucket records in two forms:
 * BucketClass for the bucket's settings and DBBucketClass for its database id and status. Both
 * string converters index their arrays by the enum's integer value. They parse by walking the
 * array while stepping the enum in parallel, so array order must match enum order. The status
 * codes in DBBucketClass are 1-based integers, and BucketClass uses one of them as its initial
 * status. Each record class has a copy constructor and equality methods that compare only chosen
 * subsets of fields.
 */
using System;

namespace AmazonFileSystem
{
    public static class S3TypePersist
    {
        /// <summary>
        /// Position i holds the text for the S3Type whose integer value is i, and StringToS3Type
        /// relies on the same order.
        /// </summary>
        public static string[] StringS3Type = { "BackUpMode", "PlainMode" };
        public static string S3TypeToString(S3Type ba)
        {
            // An enum value outside the array's range throws IndexOutOfRangeException.
            return StringS3Type[(int)ba];
        }
        public static S3Type StringToS3Type(string str)
        {
            // ba advances one enum step per array element, so a match at index i yields BackUpMode
            // plus i; for example "PlainMode" matches on the second pass and returns BackUpMode +
            // 1.
            S3Type ba = S3Type.BackUpMode;
            foreach (string s in StringS3Type)
            {
                // The comparison is exact and case-sensitive, so "plainmode" or null finds no
                // match and reaches the fallback below.
                if (s == str)
                    return ba;
                ++ba;
            }
            return S3Type.BackUpMode; // Unsure default to BackupMode
        }

    }
    public static class BucketApplicationPersist
    {
        public static string[] StringBucketApplication = { "Unknown", "S3Fox", "JungleDisk" };
        public static string BucketApplicationToString(BucketApplication ba)
        {
            return StringBucketApplication[(int)ba];
        }
        public static BucketApplication StringToBucketApplication(string str)
        {
            // This uses the same parallel walk as StringToS3Type: "JungleDisk" matches at index 2
            // after two increments and returns UnknownApplication + 2, and any unmatched text,
            // including null, returns UnknownApplication.
            BucketApplication ba = BucketApplication.UnknownApplication;
            foreach (string s in StringBucketApplication)
            {
                if (s == str)
                    return ba;
                ++ba;
            }
            return BucketApplication.UnknownApplication; // there should always be a default
        }

    }
    public class BucketClass
    {
        private string name;
        private string originalName;
        private S3Type s3Type;
        private BucketApplication bucketApplication;
        private string locationName = "US";
        private bool calvotecBucket = true;
        /// <summary>
        /// New buckets start at the shared 1-based status code 4, DBUninitialised, defined in
        /// DBBucketClass.
        /// </summary>
        private int dBStatus = DBBucketClass.DBUninitialised;
        private bool calvotecMkr = true;

        /// <summary>
        /// Name stays null and bucketApplication keeps its default enum value until their setters
        /// are used.
        /// </summary>
        public BucketClass(string originalName, S3Type s3Type)
        {
            this.s3Type = s3Type;
            this.originalName = originalName;
        }

        /// <summary>
        /// Copies every field of bc, including the name and status that AllEquals and
        /// StandardEquals ignore.
        /// </summary>
        public BucketClass(BucketClass bc)
        {
            locationName = bc.locationName;
            s3Type = bc.s3Type;
            originalName = bc.originalName;
            name = bc.name;
            bucketApplication = bc.bucketApplication;
            calvotecBucket = bc.calvotecBucket;
            calvotecMkr = bc.calvotecMkr;
            dBStatus = bc.dBStatus;
        }
        public bool CalvotecMkr
        {
            get { return calvotecMkr; }
            set { calvotecMkr = value; }
        }
        public String LocationName
        {
            get { return locationName; }
            set { locationName = value; }
        }
        public bool CalvotecBucket
        {
            get { return calvotecBucket; }
            set { calvotecBucket = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string OriginalName
        {
            get { return originalName; }
            set { originalName = value; }
        }

        public S3Type S3Type
        {
            get { return s3Type; }
            set { s3Type = value; }
        }
        public BucketApplication BucketApplication
        {
            get { return bucketApplication; }
            set { bucketApplication = value; }
        }
        public int DBStatus
        {
            get { return dBStatus; }
            set { dBStatus = value; }
        }
        
        /// <summary>
        /// Compares application, calvotecBucket, location, original name and type. Name,
        /// calvotecMkr and DBStatus are not compared.
        /// </summary>
        public bool AllEquals(BucketClass p)
        {
            if (p == null)
            {
                return false;
            }
            // Return true if the fields match:

            if (p.bucketApplication != bucketApplication)
                return false;
            if (p.calvotecBucket != calvotecBucket)
                return false;
            if (p.locationName != locationName)
                return false;
            if (p.originalName != originalName)
                return false;
            if (p.s3Type != s3Type)
                return false;
            return true;
        }
        /// <summary>
        /// Compares only location, original name and type, so buckets that differ only in
        /// application, calvotecBucket, name, calvotecMkr or status are equal here but may fail
        /// AllEquals.
        /// </summary>
        public bool StandardEquals(BucketClass p)
        {
            if (p == null)
            {
                return false;
            }
            // Return true if the fields match:

            if (p.locationName != locationName)
                return false;
            if (p.originalName != originalName)
                return false;
            if (p.s3Type != s3Type)
                return false;
            return true;
        }

    }
    // Bucket class used exclusively for the Database creation
    public class DBBucketClass
    {
        private string name;
        private int dBId;


        public static string[] StringDBStatus = { "DBOk", "DBFaulty", "DBIgnore", "DBUninitialised", "Restore" };
        public static string DBStatusString(int i)
        {
            // Status codes are 1-based while the array is 0-based: DBIgnore (3) reads index 2,
            // "DBIgnore", and DBRestore (5) reads "Restore"; a code outside 1 to 5 throws.
            return StringDBStatus[i - 1];
        }
        public static int DBOk = 1;
        public static int DBFaulty = 2;
        public static int DBIgnore = 3;
        public static int DBUninitialised = 4;
        public static int DBRestore = 5;
        /// <summary>
        /// New records start uninitialised (4), and dBId starts at 0 unless copied from another
        /// record.
        /// </summary>
        private int dBStatus = DBUninitialised;

        public DBBucketClass(string name)
        {
            this.name = name;
        }

        public DBBucketClass(DBBucketClass bcDB)
        {
            name = bcDB.name;
            dBStatus = bcDB.dBStatus;
            dBId = bcDB.dBId;   
        }


        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int DBId
        {
            get { return dBId; }
            set { dBId = value; }
        }
        public int DBStatus
        {
            get { return dBStatus; }
            set { dBStatus = value; }
        }


        /// <summary>
        /// Ignores the name and compares only id and status, the same two fields that DBCopy
        /// transfers.
        /// </summary>
        public bool DBEquals(DBBucketClass p)
        {
            if (p == null)
            {
                return false;
            }
            // Return true if the fields match:
            // check the database stuff
           
            if (p.dBId != dBId)
                return false;
            if (p.dBStatus != dBStatus)
                return false;
           
            return true;
        }
        /// <summary>
        /// Overwrites id and status from p but keeps this record's own name.
        /// </summary>
        public void DBCopy(DBBucketClass p)
        {
            dBId = p.dBId;
            dBStatus = p.dBStatus;
        }
    }
    
}
