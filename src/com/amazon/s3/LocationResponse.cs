using System;
using System.Net;
using System.Xml;

namespace com.amazon.s3
{
    /// <summary>
    /// Region of a bucket, read from the LocationConstraint element of the reply.
    /// </summary>
    public class LocationResponse:Response
    {
        String location;

        public string Location
        {
            get { return location; }
        }
        

        public LocationResponse getTheResponse(WebRequest request)
        { 
            

           base.getAResponse(request);
            GetLocationResponse();
            return this;
        }

        public LocationResponse()
        {
        }


        /// <summary>
        /// Reads the first start element as LocationConstraint. An empty value becomes "US".
        /// Malformed XML, or a reply without LocationConstraint, throws its XmlException, as the
        /// listing replies do.
        /// </summary>
        public LocationResponse GetLocationResponse()
        {
            try
            {
                XmlTextReader xmlTextReader1 = new XmlTextReader(response.GetResponseStream());
                // With no resolver, external entities and DTDs are not fetched.
                xmlTextReader1.XmlResolver = null;
                while (xmlTextReader1.Read())
                {
                    if (xmlTextReader1.IsStartElement())
                        break;
                }
                location = xmlTextReader1.ReadElementString("LocationConstraint");
                if (String.IsNullOrEmpty(location))
                    location = "US";
                
            }
            catch (XmlException)
            {
                throw;
            }
            return this;
        }
    }
}
