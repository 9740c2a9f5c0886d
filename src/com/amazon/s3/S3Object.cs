using System;
using System.Collections.Generic;
using System.Collections;
using com.amazon.s3;

namespace com.amazon.s3
{
    //-- Wrapper Classes ----------------------------------------------------------
    //-- this file contains the wrapper classes that make calling the Amazon S3 REST
    //-- service easier.
    public class S3Object
    {
        /// <summary>
        /// The array and the metadata list are kept by reference, so changes made through Bytes or
        /// Metadata alter this object.
        /// </summary>
        private byte[] bytes;
        private SortedList metadata;
        /// <summary>
        /// Gets the raw, unencoded data contained in the object.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                return bytes;
            }
        }
        /// <summary>
        /// Gets the data from the object as a string.
        /// </summary>
        public String Data
        {
            get
            {
                // Converted again on every read, so keep the result if it is needed more than
                // once.
                return Utils.BytesToString(bytes);
            }
        }
        /// <summary>
        /// Gets the object metadata.
        /// </summary>
        public SortedList Metadata
        {
            get
            {
                return metadata;
            }
        }
        /// <summary>
        /// Constructs an object from the given byte array and associates it with
        /// the given metadata.
        /// </summary>
        /// <param name="bytes">The raw byte array contained by the object.</param>
        /// <param name="metadata">The metadata to be associated with the object</param>
        public S3Object(byte[] bytes, SortedList metadata)
        {
            this.bytes = bytes;
            this.metadata = metadata;
        }
        /// <summary>
        /// Constructs an object from the given string and associates it with
        /// the given metadata.
        /// </summary>
        /// <param name="data">The raw "string" contained by the object.</param>
        /// <param name="metadata">The metadata to be associated with the object</param>
        public S3Object(String data, SortedList metadata)
        {
            // Only the converted bytes are kept, not the string.
            this.bytes = Utils.StringToBytes(data);
            this.metadata = metadata;
        }
    }

}
