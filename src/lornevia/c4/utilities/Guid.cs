/*
 * Produces a fresh random identifier string from System.Guid, through a class that cannot be
 * instantiated.
 */
using System;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.c4.utilities
{
    public class Guid
    {
        private Guid() : base()
        {
        }

        public static String generate()
        {
            System.Guid guid = System.Guid.NewGuid();
            // The default format is 36 characters: 32 hex digits in hyphen-separated groups.
            return guid.ToString();
        }

    } //class Guid
} //namespace lornevia.c4.utilities
