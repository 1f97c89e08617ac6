using System.Collections.Generic;

namespace Profile
{
    /// <summary>
    /// The perk slots bought (by number) and each perk's free uses and unlock (by short name), as
    /// the PerkManager last wrote them; the perk database and the slots read them back on loading.
    /// </summary>
    public class PerkProgress
    {
        public List<int> UnlockedSlots { get; set; } = new List<int>();
        public List<string> UnlockedPerks { get; set; } = new List<string>();
        public Dictionary<string, int> Quantities { get; set; } = new Dictionary<string, int>();
    }
}
