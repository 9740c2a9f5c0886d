using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace com.amazon.s3
{
    /// <summary>
    /// One grant of an access control list: who (a canonical user, a group URI or an e-mail) and
    /// which permission.
    /// </summary>
    public class ACL
    {
        public enum TypeGrantee
        {
            FullID,
            Group,
            EMail
        }

        public const string XsiCanonicalUser = "CanonicalUser";
        public const string XsiGroup = "Group";
        public const string XsiEmail = "AmazonCustomerByEmail";

        private TypeGrantee granteeType;
        private Owner owner;
        private string uri;
        private string email;
        private string permission;

        public TypeGrantee GranteeType
        {
            get { return granteeType; }
            set { granteeType = value; }
        }

        /// <summary>
        /// The xsi:type of the Grantee element that matches GranteeType.
        /// </summary>
        public string UriXsiType
        {
            get
            {
                switch (granteeType)
                {
                    case TypeGrantee.Group: return XsiGroup;
                    case TypeGrantee.EMail: return XsiEmail;
                    default: return XsiCanonicalUser;
                }
            }
        }

        /// <summary>
        /// The canonical user of a FullID grant; Id and DisplayName are its fields.
        /// </summary>
        public Owner Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public string Id
        {
            get { return owner == null ? null : owner.Id; }
        }

        public string DisplayName
        {
            get { return owner == null ? null : owner.DisplayName; }
        }

        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }

        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        public string Permission
        {
            get { return permission; }
            set { permission = value; }
        }

        public ACL()
        {
        }

        /// <summary>
        /// Reads one "Grant" node of an AccessControlPolicy.
        /// </summary>
        public ACL(XmlNode grant)
        {
            foreach (XmlNode child in grant.ChildNodes)
            {
                if (child.Name.Equals("Permission"))
                    permission = child.InnerText;
                else if (child.Name.Equals("Grantee"))
                {
                    XmlAttribute type = child.Attributes["xsi:type"];
                    foreach (XmlNode g in child.ChildNodes)
                    {
                        if (g.Name.Equals("URI"))
                            uri = g.InnerText;
                        else if (g.Name.Equals("EmailAddress"))
                            email = g.InnerText;
                    }
                    if (type != null && type.Value == XsiGroup)
                        granteeType = TypeGrantee.Group;
                    else if (type != null && type.Value == XsiEmail)
                        granteeType = TypeGrantee.EMail;
                    else
                    {
                        granteeType = TypeGrantee.FullID;
                        owner = new Owner(child);
                    }
                }
            }
        }

        public void startGrantee(StringBuilder sb, string xsiType)
        {
            sb.Append("<Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"")
              .Append(xsiType).Append("\">");
        }
    }

    /// <summary>
    /// The access control policy of a bucket or key: either a canned ACL name (CanBtn) or the
    /// owner with a list of grants.
    /// </summary>
    public class AccessControlList
    {
        private bool canBtn;
        private string canned = "none";
        private Owner owner;
        private SortedList<string, ACL> acls = new SortedList<string, ACL>();

        public bool CanBtn
        {
            get { return canBtn; }
            set { canBtn = value; }
        }

        public string Canned
        {
            get { return canned; }
            set { canned = value; }
        }

        public Owner Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        /// <summary>
        /// The grants, keyed by their position ("0000", "0001", ...) so that they keep their order.
        /// </summary>
        public SortedList<string, ACL> ACLs
        {
            get { return acls; }
        }

        public AccessControlList()
        {
        }

        /// <summary>
        /// Reads an AccessControlPolicy document as S3 returns it for ?acl.
        /// </summary>
        public AccessControlList(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            foreach (XmlNode child in doc.DocumentElement.ChildNodes)
            {
                if (child.Name.Equals("Owner"))
                    owner = new Owner(child);
                else if (child.Name.Equals("AccessControlList"))
                {
                    foreach (XmlNode grant in child.ChildNodes)
                    {
                        if (grant.Name.Equals("Grant"))
                            acls.Add(acls.Count.ToString("D4"), new ACL(grant));
                    }
                }
            }
        }

        public void startAccessControlPolicy(StringBuilder sb)
        {
            sb.Append("<AccessControlPolicy xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">");
        }
    }
}
