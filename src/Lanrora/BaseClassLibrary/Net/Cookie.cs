/*
 * Holds a cookie's attributes as plain settable properties with no validation; SameSite is an
 * object reference and stays null until assigned.
 */
using System;

namespace Lanrora.BaseClassLibrary.Net
{
    public class Cookie
    {
        public DateTime Expires { get; set; }
        public String Name { get; set; }
        public String Value { get; set; }
        public String Domain { get; set; }
        public String Path { get; set; }
        public Boolean IsHttpOnly { get; set; }
        public CookieSameSite SameSite { get; set; }
        public Boolean IsSecure { get; set; }
        public Boolean IsSession { get; set; }
    }
}
