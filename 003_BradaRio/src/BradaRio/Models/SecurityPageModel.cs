using System.Collections.Generic;

namespace BradaRio.Models
{
    public class SecurityPageModel
    {
        public List<string> Permissions { get; set; }
        public List<string> Modules { get; set; }
    }
}
