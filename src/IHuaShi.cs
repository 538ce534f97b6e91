/*
 * Binds the reader driver's exported functions for P/Invoke: four session calls that take at most
 * one int, and nine getters that each copy one card field into a byte buffer the caller supplies.
 */
using System.Runtime.InteropServices;

namespace IdHuaShi
{
    /// <summary>
    /// The reader's driver library (termb.dll); each call returns 1 on success.
    /// </summary>
    public static class IHuaShi
    {
        /// <summary>
        /// Takes the driver's port number rather than the caller's index, so ModeByHardface turns
        /// "1" into 1001 before it is passed here.
        /// </summary>
        [DllImport("termb.dll")] public static extern int CVR_InitComm(int port);
        [DllImport("termb.dll")] public static extern int CVR_Authenticate();
        [DllImport("termb.dll")] public static extern int CVR_Read_Content(int active);
        [DllImport("termb.dll")] public static extern int CVR_CloseComm();
        /// <summary>
        /// The ref byte parameter lets a caller pass the first element of a byte array, so the
        /// driver receives the array's address. The length is passed by reference so both sides can
        /// read and write it.
        /// </summary>
        [DllImport("termb.dll")] public static extern int GetPeopleName(ref byte buffer, ref int length);
        [DllImport("termb.dll")] public static extern int GetPeopleSex(ref byte buffer, ref int length);
        [DllImport("termb.dll")] public static extern int GetPeopleNation(ref byte buffer, ref int length);
        [DllImport("termb.dll")] public static extern int GetPeopleBirthday(ref byte buffer, ref int length);
        [DllImport("termb.dll")] public static extern int GetPeopleAddress(ref byte buffer, ref int length);
        [DllImport("termb.dll")] public static extern int GetPeopleIDCode(ref byte buffer, ref int length);
        [DllImport("termb.dll")] public static extern int GetDepartment(ref byte buffer, ref int length);
        [DllImport("termb.dll")] public static extern int GetStartDate(ref byte buffer, ref int length);
        [DllImport("termb.dll")] public static extern int GetEndDate(ref byte buffer, ref int length);
    }
}
