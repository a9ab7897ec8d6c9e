/*
 * Holds a cached feed's XML together with the Last-Modified time and ETag that decide whether a
 * client's copy is still current.
 */
using System;

namespace Spaces.Syndication {
    public class CachedFeed {
        private DateTime lastModified;

        private string etag;

        private string xml;


        public CachedFeed() { }

        public DateTime LastModified {

            get {
                return this.lastModified;
            }
            set {
                // Future times are clamped to the current time, so a stored feed never claims a
                // later change than the moment it was stored.
                if (value > DateTime.Now) {
                    value = DateTime.Now;
                }
                this.lastModified = value;
            }
        }

       

        public string Etag {
            get {
                // On first read, defaults to LastModified's string form and keeps it. Later
                // LastModified changes do not alter it unless Etag is set again.
                if (this.etag == null) {
                    this.etag = this.LastModified.ToString();
                }
                return this.etag;
            }
            set {
                this.etag = value;
            }
        }

       
        public string Xml {
            get {
                return this.xml;
            }
            set {
                this.xml = value;
            }
        }

        

        /// <summary>
        /// Compares the RFC 1123 form (format r) of LastModified with the client's date text. It
        /// tries the ETag when the dates differ or no date is given. With both arguments null it
        /// returns false.
        /// </summary>
        public bool IsCacheOK(string CurrentEtag, string CurrentLastModifiedDate) {
            bool status = false;

            if (CurrentLastModifiedDate != null) {
                string datetime = this.LastModified.ToString("r");

                status = datetime == CurrentLastModifiedDate;
            }


            if (status == false) {
                if (CurrentEtag != null) {
                    status = this.Etag == CurrentEtag;
                }
            }



            return status;
        }
    }
}
