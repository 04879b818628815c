/*
 * Holds the product ID that MackerelData registers.
 */
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD {
  public static class MackerelIds {
    public static readonly ProductProto.ID Mackerel = new ProductProto.ID("Livestock_Mackerel");
  }
}
