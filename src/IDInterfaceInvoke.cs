/*
 * Reads a second-generation identity card through the IHuaShi calls and hands the holder's details
 * back to the caller as a Hashtable. ReadCardId opens the port, authenticates, reads the content,
 * and then pulls each field through a private getter. Each getter fills a fixed byte buffer,
 * decodes it as GB2312 and trims NUL padding. Every path through ReadCardId, whether it succeeds
 * or throws, calls IHuaShi.CVR_CloseComm before leaving.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using Comm;

namespace IdHuaShi
{
    public class IDInterfaceInvoke
    {
        /// <summary>
        /// 读取二代身份证信息
        /// </summary>
        public string ReadCardId(string port, out Hashtable ht)
        {

            try
            {
                // Fields are gathered in a local table and copied to ht only on success, so the
                // out value is set only on the path that returns "Success".
                Hashtable htinfo = new Hashtable();
                Idport ip = new Idport();
                // The port number passed to CVR_InitComm is produced by ip.ModeByHardface from
                // ShengTypes.ST_USB and the caller's port string.
                int iport = ip.ModeByHardface(ShengTypes.ST_USB, port);
                
                // Each stage counts as successful only when it returns 1. Any other value closes
                // the port and throws an exception whose message names the stage that failed.
                if (IHuaShi.CVR_InitComm(iport) == 1)
                {
                    if(IHuaShi.CVR_Authenticate() == 1)
                    {
                        byte[] photo = null;
                        int iRet = IHuaShi.CVR_Read_Content(4);
                        // The bitmap path is the application base directory with a fixed relative
                        // path appended. ApplicationBase normally ends in a separator, so no extra
                        // backslash is inserted.
                        string filp = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "IDReader\\IdHuaShi\\ZP.bmp";
                        if (iRet.Equals(1))
                        {
                            if (!string.IsNullOrEmpty(filp))
                            {
                                // The photo is read into memory and then deleted, so after the
                                // call its bytes exist only in the returned table. If the file is
                                // missing, ReadAllBytes throws, and the catch below closes the
                                // port and rethrows.
                                photo = File.ReadAllBytes(filp);
                                File.Delete(filp);
                            }
                            //1男  0女
                            Int16 sex = GetSex().Trim() == "男" ? (short)1 : (short)0;
                            htinfo.Add("Name", GetName());
                            htinfo.Add("Sex", sex);
                            htinfo.Add("CertNo", GetPeopleIDCode());
                            // DateTime.Parse uses the current culture. Text it cannot parse throws
                            // FormatException, which the catch block turns into a plain Exception.
                            htinfo.Add("Birthday", DateTime.Parse(GetPeopleBirthday()));
                            htinfo.Add("Address", GetPeopleAddress());
                            htinfo.Add("Photo", photo);
                            ht = htinfo;
                            IHuaShi.CVR_CloseComm();
                            return "Success";
                        }
                        else
                        {
                            IHuaShi.CVR_CloseComm();
                            throw new Exception("读卡失败");
                        }
                    }
                    else 
                    {
                        IHuaShi.CVR_CloseComm();
                        throw new Exception("未放卡或卡片放置不正确");
                    }

                }
                else 
                {
                    IHuaShi.CVR_CloseComm();
                    throw new Exception("读卡初始化数据失败"); 
                }

            }
            catch (Exception ex)
            {
                // The port is closed here again, even when an inner branch already closed it. The
                // new exception carries only the original message, so callers lose the original
                // exception type.
                IHuaShi.CVR_CloseComm();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// In mode 1, "19900115" becomes "1990-01-15". In mode 2 the same input becomes
        /// "1990.01.15", and "长期" passes through unchanged. Input shorter than 8 characters, or any
        /// other mode, gives "".
        /// </summary>
        private string ConvertDate(string str, int mode)
        {
            if (1 == mode)
            {
                if (str.Length >= 8)
                {
                    //converting yyyy-mm-dd
                    string year = str.Substring(0, 4);
                    string month = str.Substring(4, 2);
                    string day = str.Substring(6, 2);
                    return String.Format("{0}-{1}-{2}", year, month, day);
                }
            }
            else if (2 == mode)
            {
                if (str.Equals("长期")) { return "长期"; }
                if (str.Length >= 8)
                {
                    //converting yyyy.mm.dd                     
                    string year = str.Substring(0, 4);
                    string month = str.Substring(4, 2);
                    string day = str.Substring(6, 2);
                    return String.Format("{0}.{1}.{2}", year, month, day);
                }
            }
            return "";
        }

        /**
         * for HUASHI , Get Methods
         */
        private static string GetName()
        {
            byte[] name = new byte[30];
            int namelen = 30;
            // Passing ref to element 0 hands over the buffer's start. namelen tells the call how
            // many bytes it may use.
            IHuaShi.GetPeopleName(ref name[0], ref namelen);
            // The whole 30-byte buffer is decoded, not just namelen bytes, so unused bytes stay
            // NUL and are trimmed.
            string s2 = Encoding.GetEncoding("GB2312").GetString(name);
            return s2.Trim(new char[] { '\0' });
        }

        private static string GetSex()
        {
            byte[] sex = new byte[30];
            // The length passed is 3 while the buffer holds 30 bytes. The decode still covers all
            // 30 bytes.
            int sexlen = 3;
            IHuaShi.GetPeopleSex(ref sex[0], ref sexlen);
            string s2 = Encoding.GetEncoding("GB2312").GetString(sex);
            return s2.Trim(new char[] { '\0' });
        }
        private static string GetPeopleNation()
        {
            byte[] nation = new byte[30];
            int nationlen = 3;
            IHuaShi.GetPeopleNation(ref nation[0], ref nationlen);
            string s2 = Encoding.GetEncoding("GB2312").GetString(nation);
            return s2.Trim(new char[] { '\0' });
        }
        private static string GetPeopleBirthday()
        {
            byte[] birth = new byte[30];
            // Only 16 of the 30 bytes are offered to the call. The rest remain NUL and are removed
            // by the trim.
            int birthlen = 16;
            IHuaShi.GetPeopleBirthday(ref birth[0], ref birthlen);
            string s2 = Encoding.GetEncoding("GB2312").GetString(birth);
            return s2.Trim(new char[] { '\0' });
        }
        private static string GetPeopleAddress()
        {
            // The address uses a larger 70-byte buffer and passes its full size.
            byte[] address = new byte[70];
            int addresslen = 70;
            IHuaShi.GetPeopleAddress(ref address[0], ref addresslen);
            string s2 = Encoding.GetEncoding("GB2312").GetString(address);
            return s2.Trim(new char[] { '\0' });
        }
        private static string GetPeopleIDCode()
        {
            // The ID code buffer is 36 bytes and passes its full size as the length.
            byte[] IDNO = new byte[36];
            int IDlen = 36;
            IHuaShi.GetPeopleIDCode(ref IDNO[0], ref IDlen);
            string s2 = Encoding.GetEncoding("GB2312").GetString(IDNO);
            return s2.Trim(new char[] { '\0' });
        }

        private static string GetDepartment()
        {
            byte[] department = new byte[30];
            int depalen = 30;
            IHuaShi.GetDepartment(ref department[0], ref depalen);
            string s2 = Encoding.GetEncoding("GB2312").GetString(department);
            return s2.Trim(new char[] { '\0' });
        }
        private static string GetStartDate()
        {
            byte[] start = new byte[30];
            // The start date offers 16 of its 30 bytes, the same as the birthday and end date.
            int startlen = 16;
            IHuaShi.GetStartDate(ref start[0], ref startlen);
            string s2 = Encoding.GetEncoding("GB2312").GetString(start);
            return s2.Trim(new char[] { '\0' });
        }
        private static string GetEndDate()
        {
            byte[] end = new byte[30];
            int endlen = 16;
            IHuaShi.GetEndDate(ref end[0], ref endlen);
            string s2 = Encoding.GetEncoding("GB2312").GetString(end);
            return s2.Trim(new char[] { '\0' });
        }
    }
}
