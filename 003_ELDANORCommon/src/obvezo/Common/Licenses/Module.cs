/*
 * Plain data holder for a named module's optional expiry date and inactive flag.
 */
using System;

namespace ELDANOR.Licenses
{
    public class Module
    {
        public string Name { get; set; }
        public DateTime? ExpiresOn { get; set; }
        public bool InActive { get; set; }
    }
}
