namespace Comm
{
    public class Idport
    {
        /// <summary>
        /// Turns the caller's port ("1" for the first USB reader) into the driver's port number;
        /// ST_USB is the only type, and the driver numbers USB ports 1001 to 1016.
        /// </summary>
        public int ModeByHardface(ShengTypes type, string port)
        {
            return 1000 + int.Parse(port);
        }
    }
}
