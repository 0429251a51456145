/*
 * Reads and writes values in a raw memory block through two separate cursors, one for reading and
 * one for writing, which both start at the given address. Each get or set works at its cursor's
 * position. Unsigned integers take four bytes. Strings are stored as a 16-bit size prefix followed
 * by UTF-16 characters and a zero terminator. ProNode values are stored as zero-terminated UTF-16
 * text, and reading one starts from the first '[' character.
 */
using System.Text;
using pelriVio.Core.Common.Serialization;
using System.Linq;
using System.Security.Principal;

namespace pelriVio.Revit.CadConnector
{
    internal class ParBuff
    {
        private unsafe byte* m_pRdPtr;
        private unsafe byte* m_pWrPtr;

        public unsafe ParBuff(byte* ptr)
        {
            m_pRdPtr = ptr;
            m_pWrPtr = ptr;
        }

        public unsafe uint getUInt()
        {
            uint* ptr = (uint*)m_pRdPtr;
            m_pRdPtr = m_pRdPtr + 4;
            return *ptr;
        }
        public unsafe string getString()
        {

            // The size prefix counts bytes, including the prefix itself and the terminator.
            short size = *(short*)m_pRdPtr;
            string str = "";
            char* pChar = (char*)(m_pRdPtr + 2);
            //string 以len开始，后面跟着字符串内容，而且以UTF-16来表达
            short i = 0;
            // For a size of 8, num is 3, so at most three characters are read, and reading stops
            // early at the zero terminator.
            int num = size / 2;
            num--;
            while (i < num)
            {
                if (*pChar == 0)
                {
                    break;
                }
                str = str + (*pChar++).ToString();
                i++;
            }
            // The cursor advances by the whole size, prefix included, so the next read starts
            // after the terminator.
            m_pRdPtr = m_pRdPtr + size;
            return str;
        }

        public unsafe void setString(string str)
        {
            // For "ab", the size is 2 + 3 * 2 = 8 bytes.
            short size = (short)(2 + (str.Length + 1) * 2);

            short* ptr = (short*)m_pWrPtr;
            *ptr = size;
            char* pChar = (char*)(m_pWrPtr + 2);
            char[] chars = str.ToCharArray();
            for (int i = 0; i < str.Length; i++)
            {
                *pChar++ = chars[i];
            }
            *pChar = '\0';
            m_pWrPtr = m_pWrPtr + size;
        }
        public unsafe ProNode? getProNode()
        {
            char* pChar = (char*)m_pRdPtr;
            char c;
            // The scan returns null if a zero character comes before any '['.
            while ((c = *pChar) != '[')
            {
                if (c == 0)
                {
                    return null;
                }
                pChar++;
            }
            string str = "";
            var sb = new StringBuilder();
            // Everything from '[' up to the terminator is parsed into a new node.
            while ((c = *pChar) != 0)
            {
                sb.Append(c);
                pChar++;
            }
            str = sb.ToString();

            ProNode pn = new ProNode("");
            pn.readFromString(str);

            return pn;
        }

        public unsafe void setProNode(ProNode pn)
        {
            char* pChar = (char*)m_pWrPtr;
            string str = pn.ToString(false, 0);
            char[] chars = str.ToCharArray();
            foreach (var c in chars)
            {
                *pChar++ = c;
            }
            *pChar = '\0';

        }
        public unsafe void setUint(uint val)
        {
            uint* ptr = (uint*)m_pWrPtr;
            *ptr = val;
            // The value takes four bytes at the write cursor, and the cursor then moves past them.
            m_pWrPtr = m_pWrPtr + 4;
        }
    }
}
