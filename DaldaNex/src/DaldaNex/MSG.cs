/*
 * Pairs a message id with a time, both set at construction and later writable.
 */
using System;

namespace DaldaNex
{
    public class MSG
    {
        public MSG(string id, DateTime time)
        {
            this.id = id;
            this.time = time;
        }

        public string id { get; set; }
        public DateTime time { get; set; }
    }
}
