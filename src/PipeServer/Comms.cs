/*
 * Parses XML command messages into objects. Both parsers read only an IxdaTec element at the top
 * of the document, take its Command text, and copy the child elements of each Details element into
 * per-entry fields. Element names match case-sensitively, and unknown names are ignored.
 * VectorCommands keeps every Details entry and sorts it into Vpc or Vs3 by its Loc, while Commands
 * holds at most two entries in fixed slots chosen by Index. With XmlResolver set to null, external
 * resources the XML refers to are not fetched.
 */
using System.Xml;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PipeServer
{
    /// <summary>
    /// The fields of one Details entry, copied as text with no parsing. A child element that is
    /// absent leaves its field null.
    /// </summary>
    class Commxx
    {
        string name;
        string size;
        string etag;
        string folder;
        string lastModified;
        string currDir;

        public string Folder
        {
            get { return folder; }
            set { folder = value; }
        }

      

        public string CurrDir
        {
            get { return currDir; }
            set { currDir = value; }
        }

       

        public string LastModified
        {
            get { return lastModified; }
            set { lastModified = value; }
        }

        public string Etag
        {
            get { return etag; }
            set { etag = value; }
        }

        public string Size
        {
            get { return size; }
            set { size = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

    }
    /// <summary>
    /// A parsed command with any number of Details entries. Entries whose Loc is "PC" go to Vpc,
    /// and all others go to Vs3.
    /// </summary>
    class VectorCommands
    {
        string loc;
        string moreItemsNumber;

        public string Loc
        {
            get { return loc; }
            set { loc = value; }
        }

        string cmd;
        

        public string MoreItemsNumber
        {
            get { return moreItemsNumber; }
            set { moreItemsNumber = value; }
        }

        List<Commxx> vpc = new List<Commxx>();
        List<Commxx> vs3 = new List<Commxx>();

        public List<Commxx> Vpc
        {
            get { return vpc; }
            set { vpc = value; }
        }
        public List<Commxx> Vs3
        {
            get { return vs3; }
            set { vs3 = value; }
        }
        public string Cmd
        {
            get { return cmd; }
        }
        
        public VectorCommands()
        {
            loc = "";
            // "-1" is the value kept when the XML has no More element.
            moreItemsNumber = "-1";
        }

        /// <summary>
        /// Sets only the count. The parameterless constructor does not run, so Loc starts null and
        /// an entry without a Loc element is filed under Vs3.
        /// </summary>
        public VectorCommands(String _list,
            String moreItemsNumber)
        {
            this.moreItemsNumber = moreItemsNumber;
        }
        /// <summary>
        /// Always returns true. Malformed XML throws from LoadXml, and entries are read only under
        /// a IxdaTec root.
        /// </summary>
        public bool ProcessXML(String rawBucketXML)
        {
            XmlDocument XmlDoc1 = new XmlDocument();
            XmlDoc1.XmlResolver = null;
            XmlDoc1.LoadXml(rawBucketXML);

            // Only top-level nodes are searched, and the root element is one of them. A document
            // whose root is not IxdaTec yields no command and no entries.
            foreach (XmlNode node in XmlDoc1.ChildNodes)
            {
                
                if (node.Name.Equals("IxdaTec"))
                {
                    foreach (XmlNode node2 in node.ChildNodes)
                    {
                        if (node2.Name.Equals("Command"))
                        {
                            // When Command appears more than once, the last one wins.
                            cmd = node2.InnerText;

                        }
                        else if (node2.Name.Equals("Details"))
                        {
                            Commxx cm = new Commxx();

                            foreach (XmlNode fileNodes in node2.ChildNodes)
                            {
                                if (fileNodes.Name.Equals("Loc"))
                                {
                                    // Loc lives on the object, not the entry, so a Details element
                                    // without Loc is sorted by the previous entry's Loc. For
                                    // example, a first Details with Loc "PC" followed by one with
                                    // no Loc puts both in Vpc.
                                    Loc = fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("CurrentDir"))
                                {
                                    cm.CurrDir = fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("Name"))
                                {
                                    cm.Name = fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("Folder"))
                                {
                                    cm.Folder= fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("LastModified"))
                                {
                                    cm.LastModified= fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("Etag"))
                                {
                                    cm.Etag= fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("Size"))
                                {
                                    cm.Size = fileNodes.InnerText;
                                }
                            }
                            // The check runs after all children are read, so Loc can appear
                            // anywhere inside Details.
                            if (Loc == "PC")
                                vpc.Add(cm);
                            else
                                vs3.Add(cm);
                        }
                        else if (node2.Name.Equals("More"))
                        {
                            // More is read at the IxdaTec level here, while Commands reads it
                            // inside Details.
                            MoreItemsNumber = node2.InnerText;
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// A parsed command with up to two Details entries held in parallel two-element arrays. Index
    /// picks which slot the per-entry properties read and write.
    /// </summary>
    class Commands
    {
        int index;
        string cmd;
        string moreItemsNumber;

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public string Cmd
        {
            get { return cmd; }
        }
        /// <summary>
        /// Each array has one slot per Details entry, indexed 0 and 1.
        /// </summary>
        string[] folder = new string[2];
        string[] currDir = new string[2];
        string[] lastModified = new string[2];
        string[] etag = new string[2];
        string[] size = new string[2];
        string[] loc = new string[2];
        string[] name = new string[2];

        public string Folder
        {
            get { return folder[index]; }
            set { folder[index]=value; }
        }

        public string CurrDir
        {
            get { return currDir[index]; }
            set { currDir[index]=value; }
        }

        public string LastModified
        {
            get { return lastModified[index]; }
            set { lastModified[index]=value; }
        }

        public string Etag
        {
            get { return etag[index]; }
            set { etag[index]=value; }
        }

        public string Size
        {
            get { return size[index]; }
            set { size[index]=value; }
        }

        public string Loc
        {
            get { return loc[index]; }
            set { loc[index]=value; }
        }

        public string Name
        {
            get { return name[index]; }
            set { name[index]=value; }
        }

        public string MoreItemsNumber
        {
            get { return moreItemsNumber; }
            set { moreItemsNumber = value; }
        }

        /// <summary>
        /// All slots except Loc start empty. Index starts at -1, so the per-entry properties throw
        /// IndexOutOfRangeException until ProcessXML has read a Details element or Index is set.
        /// </summary>
        public Commands()
        {
            for (int i = 0; i < 2; i++)
            {
                currDir[i] = "";
                name[i] = "";
                size[i] = "";
                etag[i] = "";
                folder[i] = "";
                lastModified[i] = "";
            }
            moreItemsNumber = "-1";
            index = -1;
        }

        /// <summary>
        /// Runs the parameterless constructor first, then replaces the default "-1" count.
        /// </summary>
        public Commands(String _list,
            String moreItemsNumber) : this()
        {
            this.moreItemsNumber = moreItemsNumber;
        }
        /// <summary>
        /// Always returns true. Malformed XML throws from LoadXml. The first Details element fills
        /// slot 0 and the second fills slot 1, and Index is left at the last slot filled.
        /// </summary>
        public bool ProcessXML(String rawBucketXML)
        {
            XmlDocument XmlDoc1 = new XmlDocument();
            XmlDoc1.XmlResolver = null;
            XmlDoc1.LoadXml(rawBucketXML);

            foreach (XmlNode node in XmlDoc1.ChildNodes)
            {
                if (node.Name.Equals("IxdaTec"))
                {
                    foreach (XmlNode node2 in node.ChildNodes)
                    {
                        if (node2.Name.Equals("Command"))
                        {
                            cmd = node2.InnerText;

                        }
                        else if (node2.Name.Equals("Details") && index + 1 < name.Length)
                        {
                            // Details elements after the second are skipped: there are two slots.
                            index++;
                            foreach (XmlNode fileNodes in node2.ChildNodes)
                            {
                                if (fileNodes.Name.Equals("Loc"))
                                {
                                    // These assignments go through the properties, so they write
                                    // into the slot index has just moved to.
                                    Loc = fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("CurrentDir"))
                                {
                                    CurrDir= fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("Name"))
                                {
                                    Name= fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("More"))
                                {
                                    // More is read inside each Details here, so the last Details
                                    // that has one sets the count.
                                    MoreItemsNumber = fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("Folder"))
                                {
                                    Folder = fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("LastModified"))
                                {
                                    LastModified = fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("Etag"))
                                {
                                    Etag = fileNodes.InnerText;
                                }
                                else if (fileNodes.Name.Equals("Size"))
                                {
                                    Size = fileNodes.InnerText;
                                }
                            }


                        }
                    }
                }
            }
            return true;
        }
    }
}
