using System;
using System.Xml;

namespace com.amazon.s3
{
  /// <summary>
  /// Represents the owner of a given resource.  This may be either a bucket or an object inside a bucket.
  /// 
  /// Owner objects are a part of Bucket and ListEntry objects.
  /// </summary>
  public class Owner
  {
    /// <summary>
    /// Either value may be null or empty, depending on which constructor ran.
    /// </summary>
    private string id;
    private string displayName;

    /// <summary>
    /// The canonical ID of the owner.
    /// 
    /// The id is not particularly easy for people to identify, hence the displayName.
    /// </summary>
    public string Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.id = value;
      }
    }
    /// <summary>
    /// The friendly name of the owner.
    /// </summary>
    public string DisplayName
    {
      get
      {
        return this.displayName;
      }
      set
      {
        this.displayName = value;
      }
    }

    /// <summary>
    /// Constructor takes no arguments.  Instantiates the Owner object to empty strings.
    /// </summary>
    public Owner()
    {
      this.id = "";
      this.displayName = "";
    }

    /// <summary>
    /// Constructor accepts the id and displayName and assigns them as object variables.
    /// </summary>
    /// <param name="id">
    /// The canonical ID of the owner.
    /// </param>
    /// <param name="displayName">
    /// The friendly name of the owner.
    /// </param>
    public Owner(string id, string displayName)
    {
      // Values are stored as given, null included.
      this.id = id;
      this.displayName = displayName;
    }

    /// <summary>
    /// Constructor parses the XmlNode for its children and assigns the ID and DisplayName values to the appropriate object variables.
    /// </summary>
    /// <param name="node">
    /// The node from ListAllMyBucketsResult or ListBucketResult that denotes the owner of the bucket.
    /// </param>
    public Owner(XmlNode node)
    {
      // Children are matched by exact, case-sensitive name and all others are ignored. A missing
      // child leaves its field null rather than "", and a repeated child overwrites the earlier
      // value.
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name.Equals("ID"))
        {
          this.id = child.InnerText;
        }
        else if (child.Name.Equals("DisplayName"))
        {
          this.displayName = child.InnerText;
        }
      }
    }
  }
}
