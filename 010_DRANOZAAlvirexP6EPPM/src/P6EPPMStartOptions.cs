/*
 * Exposes one shared instance through the static Current field. The class declares no other
 * members.
 */
using DRANOZA.Alvirex.Attributes;

namespace DRANOZA.Alvirex.P6EPPM {
    public class P6EPPMStartOptions {
        public static P6EPPMStartOptions Current = new P6EPPMStartOptions();
    }
}
