/*
 * Pairs a timestamp with a list of strings, with no behavior.
 */
using System;
using System.Collections.Generic;

namespace FusionGlobal.Models
{
    public class NetworkContainer
    {
        public DateTime Time { get; set; }
        public List<string> Files { get; set; }
    }
}
