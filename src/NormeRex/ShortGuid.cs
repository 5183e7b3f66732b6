namespace NormeRex
{
    using System;

    /// <summary>
    /// A GUID written in 22 characters: its Base64 form without padding, with '/' and '+'
    /// replaced by '_' and '-', so it can be part of a file name.
    /// </summary>
    public struct ShortGuid
    {
        private readonly string value;

        private ShortGuid(Guid guid)
        {
            this.value = Convert.ToBase64String(guid.ToByteArray())
                .Substring(0, 22)
                .Replace("/", "_")
                .Replace("+", "-");
        }

        public static ShortGuid NewGuid()
        {
            return new ShortGuid(Guid.NewGuid());
        }

        public override string ToString()
        {
            return this.value;
        }
    }
}
