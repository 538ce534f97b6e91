using System;
using System.Collections;
using IdHuaShi;

// Does the host program's part: reads the card on the USB port given as the argument.
class Program
{
    static int Main(string[] args)
    {
        try
        {
            Hashtable ht;
            Console.WriteLine(new IDInterfaceInvoke().ReadCardId(args[0], out ht));
            foreach (DictionaryEntry e in ht)
            {
                object value = e.Value is DateTime ? ((DateTime)e.Value).ToString("yyyy-MM-dd")
                    : e.Value is byte[] ? ((byte[])e.Value).Length + " bytes" : e.Value;
                Console.WriteLine("{0}: {1}", e.Key, value);
            }
            return 0;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            return 1;
        }
    }
}
