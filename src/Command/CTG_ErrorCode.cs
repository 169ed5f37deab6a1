/*
 * Maps numeric device error codes to localized message strings. The table is filled from resources
 * when the object is built, and GetError falls back to a generic unknown-error message. Update can
 * swap in a whole new table at run time.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using CMN_Command;
using BelriZa.Properties;

namespace BelriZa.Command
{
	public class CTG_ErrorCode : IErrorCode
	{
		/// <summary>
		/// The keys are boxed ints. GetError looks them up as int, so any table passed to Update
		/// needs int keys for lookups to hit.
		/// </summary>
		private SortedList m_ErrorList = new SortedList();

		public CTG_ErrorCode()
		{
			InitErrorCode();
		}

		public string GetError(int nErrorCode)
		{
			// The codes are sparse. For example, 0x0C01 lies between the listed 0x0C00 and 0x0C03,
			// so GetError(0x0C01) returns the unknown-error string.
			if (m_ErrorList.Contains(nErrorCode))
			{
				return (string)m_ErrorList[nErrorCode];
			}
			else
			{
                return Resources.STRING_UNKNOWN_ERROR;
			}
		}

		public void InitErrorCode()
		{
            // Each resource name ends in the code written in decimal or hex. For example, key
            // 0x0C0A is resource 3082 and 0x2710 is 10000. Setting by indexer overwrites an
            // existing key, so calling this again restores these defaults but keeps any extra
            // keys.
            m_ErrorList[0x00] = Resources.STRING_ERRORLIST_0;       
            m_ErrorList[0x01] = Resources.STRING_ERRORLIST_1;       
            m_ErrorList[0x02] = Resources.STRING_ERRORLIST_2;       
            m_ErrorList[0x03] = Resources.STRING_ERRORLIST_3;       
            m_ErrorList[0x04] = Resources.STRING_ERRORLIST_4;       
            m_ErrorList[0x05] = Resources.STRING_ERRORLIST_5;       
            m_ErrorList[0x06] = Resources.STRING_ERRORLIST_6;
            m_ErrorList[0x07] = Resources.STRING_ERRORLIST_7;
            m_ErrorList[0x08] = Resources.STRING_ERRORLIST_8;
            m_ErrorList[0x09] = Resources.STRING_ERRORLIST_9;
            m_ErrorList[0x0A] = Resources.STRING_ERRORLIST_10;
            m_ErrorList[0x0B] = Resources.STRING_ERRORLIST_11;
            m_ErrorList[0x0C] = Resources.STRING_ERRORLIST_12;
            m_ErrorList[0x0D] = Resources.STRING_ERRORLIST_13;
            m_ErrorList[0x20] = Resources.STRING_ERRORLIST_0X20;
            m_ErrorList[0x21] = Resources.STRING_ERRORLIST_0X21;
            m_ErrorList[0x22] = Resources.STRING_ERRORLIST_0X22;
            m_ErrorList[0x23] = Resources.STRING_ERRORLIST_0X23;
            m_ErrorList[0x24] = Resources.STRING_ERRORLIST_0X24;
            m_ErrorList[0x0400] = Resources.STRING_ERRORLIST_1024;
            m_ErrorList[0x0401] = Resources.STRING_ERRORLIST_1025;
            m_ErrorList[0x0402] = Resources.STRING_ERRORLIST_1026;
            m_ErrorList[0x0407] = Resources.STRING_ERRORLIST_1031;
            m_ErrorList[0x0408] = Resources.STRING_ERRORLIST_1032;
            m_ErrorList[0x0409] = Resources.STRING_ERRORLIST_1033;
            m_ErrorList[0x0C00] = Resources.STRING_ERRORLIST_3072;
            m_ErrorList[0x0C03] = Resources.STRING_ERRORLIST_3075;
            m_ErrorList[0x0C04] = Resources.STRING_ERRORLIST_3076;
            m_ErrorList[0x0C05] = Resources.STRING_ERRORLIST_3077;
            m_ErrorList[0x0C06] = Resources.STRING_ERRORLIST_3078;
            m_ErrorList[0x0C07] = Resources.STRING_ERRORLIST_3079;
            m_ErrorList[0x0C08] = Resources.STRING_ERRORLIST_3080;
            m_ErrorList[0x0C09] = Resources.STRING_ERRORLIST_3081;
            m_ErrorList[0x0C0A] = Resources.STRING_ERRORLIST_3082;
            m_ErrorList[0x0C0B] = Resources.STRING_ERRORLIST_3083;
            m_ErrorList[0x0C0C] = Resources.STRING_ERRORLIST_3084;
            m_ErrorList[0x0C0D] = Resources.STRING_ERRORLIST_3085;
            m_ErrorList[0x0C0E] = Resources.STRING_ERRORLIST_3086;
            m_ErrorList[0x0C0F] = Resources.STRING_ERRORLIST_3087;
            m_ErrorList[0x2710] = Resources.STRING_ERRORLIST_10000;
            m_ErrorList[0x2711] = Resources.STRING_ERRORLIST_10001;
        } 

		public void Update( SortedList errList )
		{
			if ( errList != null )
			{
				// The whole table is replaced by a copy of errList, so defaults missing from
				// errList stop resolving, and later edits to errList do not affect this object. A
				// null errList keeps the current table.
				m_ErrorList = new SortedList( errList );
			}
		}
	}
}
