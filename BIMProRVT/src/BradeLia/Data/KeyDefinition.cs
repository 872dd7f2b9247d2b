/*
 * Base for key builders: the subclass GetKey runs once, on the first read of Key, and its string
 * is cached after that.
 */
using System;

namespace BradeLia.Data
{
    public abstract class KeyDefinition
    {
        private Lazy<string> keyInitializer;

        abstract internal string GetKey();

        public string Key { get { return keyInitializer.Value; } }

        public KeyDefinition()
        {
            this.keyInitializer = new Lazy<string>(() => GetKey());
        }
    }
}
