/*
 * Wraps a SameSite kind and converts it to and from lowercase strings, with None written as
 * "no_restriction". ToString and FromString round-trip the four known strings. FromString turns
 * any other input, including null, into Unspecified, while ToString throws for a Kind value
 * outside the four named members.
 */
using System;

namespace Lanrora.BaseClassLibrary.Net
{
    public class CookieSameSite
    {
        public CookieSameSite(Kind kind)
        {
            SameSiteKind = kind;
        }

        public Kind SameSiteKind { get; set; }

        public override string ToString()
        {
            String result = null;

            // For an out-of-range value, such as (Kind)7 cast from an integer, no case matches and
            // the default branch throws.
            switch (SameSiteKind)
            {
                case Kind.Unspecified:
                    result = "unspecified";
                    break;

                case Kind.None:
                    result = "no_restriction";
                    break;

                case Kind.Lax:
                    result = "lax";
                    break;

                case Kind.Strict:
                    result = "strict";
                    break;

                default:
                    throw new NotImplementedException();
            }

            return result;
        }

        public static CookieSameSite FromString(String kind)
        {
            // Starts as Unspecified, so unmatched input, including null, keeps that kind.
            var result = new CookieSameSite(Kind.Unspecified);

            switch (kind)
            {
                case "unspecified":
                    result.SameSiteKind = Kind.Unspecified;
                    break;

                case "no_restriction":
                    result.SameSiteKind = Kind.None;
                    break;

                case "lax":
                    result.SameSiteKind = Kind.Lax;
                    break;

                case "strict":
                    result.SameSiteKind = Kind.Strict;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Declaration order gives None the value 0, so a default Kind is None and not Unspecified.
        /// </summary>
        public enum Kind
        {
            None,
            Lax,
            Strict,
            Unspecified
        }
    }
}
