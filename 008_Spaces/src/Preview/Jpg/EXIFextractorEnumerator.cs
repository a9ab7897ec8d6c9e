/*
 * Walks an EXIF Hashtable, returning each entry as a key/value Pair.
 */
using System;
using System.Collections;

namespace Spaces.Preview.Jpg
{
	internal class EXIFextractorEnumerator : IEnumerator
	{
		private Hashtable exifTable=null;
		private IDictionaryEnumerator index=null;
		
		internal EXIFextractorEnumerator(Hashtable exif) 
		{
			exifTable=exif;
			Reset();
			index=exif.GetEnumerator();
		}

		#region IEnumerator Members

		public void Reset()
		{
			index=null;
		}

		public Object Current
		{
			get 
			{
				// Builds a new Pair from the dictionary enumerator's current entry on every read.
				return new System.Web.UI.Pair(index.Key, index.Value);
			}
		}

		public bool MoveNext() 
		{ 
			// After Reset sets index to null, this keeps returning false rather than restarting.
			if(index!=null && index.MoveNext())
				return true;
			else
				return false;   
		}
		#endregion
	}
}
