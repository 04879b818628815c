// Stand-in of the host game, so that the mod can run here. The mod imports these namespaces but
// uses no type of them; each holds one empty type so that the imports compile.
namespace Mafi.Core.Randomness {
  public static class RandomnessNamespace { }
}

namespace Mafi.Core.Factory.Transports {
  public static class TransportsNamespace { }
}
