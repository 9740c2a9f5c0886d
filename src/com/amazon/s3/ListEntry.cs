using System;
using System.Xml;

namespace com.amazon.s3
{
  /// <summary>
  /// Represents the meta data about a given object returned from the ListBucket operation on a specified bucket.
  /// 
  /// ListBucket does not return the object data itself, but just the meta data about the object.
  /// </summary>
  public class ListEntry
  {
    /// <summary>
    /// Fields with no matching child in the XML keep their defaults: null strings and owner, size 0
    /// and DateTime.MinValue.
    /// </summary>
    private string key;
    private DateTime lastModified;
    private string etag;
    private long size;
    private string storageClass;
    private Owner owner;

    /// <summary>
    /// The key is the object's assigned ID at the time it is uploaded to S3.
    /// 
    /// The key is set by the client, so can be any human-readable referencing system that is preferred.
    /// </summary>
    public string Key
    {
      get
      {
        return this.key;
      }
    }
    /// <summary>
    /// Object's modified date is stored as a DateTime.
    /// </summary>
    public DateTime LastModified
    {
      get
      {
        return this.lastModified;
      }
    }
    /// <summary>
    /// The ETag of the object, with the surrounding quotes removed.
    /// </summary>
    public string ETag
    {
      get
      {
        return this.etag;
      }
    }
    /// <summary>
    /// The object's size is the size of the file in bytes.
    /// </summary>
    public long Size
    {
      get
      {
        return this.size;
      }
    }
    /// <summary>
    /// The storage class of the object.
    /// </summary>
    public string StorageClass
    {
      get
      {
        return this.storageClass;
      }
    }
    /// <summary>
    /// Returns the owner object for the given list entry.
    /// 
    /// See Owner.cs.
    /// </summary>
    public Owner Owner 
    {
      get
      {
        return this.owner;
      }
    }

    /// <summary>
    /// Constructor is primarily used to create a ListEntry object from parameters explicitly rather than from an XML document.
    /// </summary>
    /// <param name="key">The id the object was stored with at creation.</param>
    /// <param name="lastModified">The date and time of the objects modification.</param>
    /// <param name="etag">The quoted etag for the objects data stream - essentially a signature of the object.</param>
    /// <param name="size">The size of the object in bytes.</param>
    /// <param name="storageClass">The storage class of the object.</param>
    /// <param name="owner">The owner object of the object in question.</param>
    /// 
    /// <seealso cref="Owner"/>
    public ListEntry(string key, DateTime lastModified, string etag, long size, string storageClass, Owner owner)
    {
      this.key = key;
      this.lastModified = lastModified;
      // Drops the first and last character, so "\"abc\"" becomes abc. A null etag throws
      // NullReferenceException, and one shorter than two characters throws
      // ArgumentOutOfRangeException.
      etag = etag.Substring(1, etag.Length - 2);
      this.etag = etag;
      this.size = size;
      this.storageClass = storageClass;
      this.owner = owner;
    }

    /// <summary>
    /// Primary constructor parses the passed XmlNode object (the "Contents" element from web service) for its children and assigns the values
    /// to the appropriate object variables.  Owner is found through its own constructor.
    /// </summary>
    /// <param name="node">
    /// The node to parse which should have the "Contents" tag.  Child nodes include stuff like key, lastModified, etag, size, owner, and storageClass.
    /// </param>
    /// 
    /// <seealso cref="Owner"/>
    public ListEntry(XmlNode node)
    {
      // Children are matched by exact, case-sensitive name. Unknown ones are skipped, and a
      // repeated one overwrites the earlier value.
      foreach (XmlNode child in node.ChildNodes)
      {
        if (child.Name.Equals("Key"))
        {
          this.key = child.InnerText;
        }
        else if (child.Name.Equals("LastModified"))
        {
          this.lastModified = Util.Ut.DateParse(child.InnerText);
        }
        else if (child.Name.Equals("ETag"))
        {
          this.etag = child.InnerText;
          // Same quote stripping as the explicit constructor; ETag text shorter than two
          // characters throws.
          this.etag = this.etag.Substring(1, this.etag.Length - 2);
        }
        else if (child.Name.Equals("Size"))
        {
          // Non-numeric text throws FormatException, and a value beyond the range of long throws
          // OverflowException.
          this.size = long.Parse(child.InnerText);
        }
        else if (child.Name.Equals("Owner"))
        {
          this.owner = new Owner(child);
        }
        else if (child.Name.Equals("StorageClass"))
        {
          this.storageClass = child.InnerText;
        }
      }
    }
  }
}
