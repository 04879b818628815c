// Stand-in of the host game, so that the mod can run here: the ASCII layouts of buildings, their
// ports, and the protos of buildings that have a layout.
using System;
using System.Collections.Generic;
using System.Linq;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Ports.Io;
using Mafi.Core.Prototypes;

namespace Mafi.Core.Ports.Io {

  public enum IoPortType { Input, Output }

  /// <summary>The shape of a port: unit (#), loose (~) or fluid (@).</summary>
  public sealed class IoPortShapeProto : Proto {
    public readonly char LayoutChar;
    public IoPortShapeProto(ID id, Str strings, char layoutChar) : base(id, strings) { LayoutChar = layoutChar; }
  }

  public sealed class PortSpec {
    public readonly char Name;
    public readonly IoPortType Type;
    public readonly IoPortShapeProto Shape;
    public readonly bool CanOnlyConnectToTransports;

    public PortSpec(char name, IoPortType type, IoPortShapeProto shape, bool canOnlyConnectToTransports) {
      Name = name;
      Type = type;
      Shape = shape;
      CanOnlyConnectToTransports = canOnlyConnectToTransports;
    }
  }

  public sealed class IoPortTemplate {
    public readonly PortSpec Spec;
    public readonly RelTile3i RelativePosition;
    public readonly Direction90 RelativeDirection;

    public IoPortTemplate(PortSpec spec, RelTile3i relativePosition, Direction90 relativeDirection) {
      Spec = spec;
      RelativePosition = relativePosition;
      RelativeDirection = relativeDirection;
    }

    public char Name => Spec.Name;
    public IoPortType Type => Spec.Type;
  }

  /// <summary>Names the port of an entity that a product comes through.</summary>
  public readonly struct IoPortToken {
    public readonly char Name;
    public IoPortToken(char name) { Name = name; }
  }

  /// <summary>A port of a built entity; it may be connected to a port of another entity.</summary>
  public sealed class IoPort {
    public readonly IoPortTemplate Template;
    public Ports.IEntityWithPorts ConnectedEntity { get; private set; }
    public char ConnectedPortName { get; private set; }

    public IoPort(IoPortTemplate template) { Template = template; }

    public char Name => Template.Name;
    public IoPortType Type => Template.Type;
    public bool IsConnected => ConnectedEntity != null;

    public void ConnectTo(Ports.IEntityWithPorts entity, char portName) {
      ConnectedEntity = entity;
      ConnectedPortName = portName;
    }
  }

  /// <summary>A connected port seen from its owner.</summary>
  public readonly struct IoPortData {
    private readonly IoPort m_port;
    public IoPortData(IoPort port) { m_port = port; }
    public char Name => m_port.Name;

    /// <summary>Offers the products to the connected entity; answers what it did not accept.</summary>
    public Quantity SendAsMuchAs(Products.ProductQuantity productQuantity) {
      return m_port.ConnectedEntity.ReceiveAsMuchAsFromPort(productQuantity, new IoPortToken(m_port.ConnectedPortName));
    }
  }
}

namespace Mafi.Core.Ports {
  using Mafi.Core.Products;

  public interface IEntityWithPorts {
    /// <summary>Answers the quantity that was not accepted.</summary>
    Quantity ReceiveAsMuchAsFromPort(ProductQuantity pq, IoPortToken sourcePort);
  }
}

namespace Mafi.Core.Entities.Static.Layout {

  public sealed class ToolbarCategoryProto : Proto {
    public ToolbarCategoryProto(ID id, Str strings) : base(id, strings) { }
  }

  public sealed class ToolbarEntryData {
    public readonly ToolbarCategoryProto Category;
    public ToolbarEntryData(ToolbarCategoryProto category) { Category = category; }
  }

  public sealed class EntityLayoutParams {
    public readonly Proto.ID? CustomPlacementSurface;
    public EntityLayoutParams(int? minHeight = null, int? maxHeight = null, bool hasOpenBottom = false, Proto.ID? customPlacementSurface = null) {
      CustomPlacementSurface = customPlacementSurface;
    }
  }

  public sealed class EntityLayout {
    /// <summary>Tiles along X and Y, and the highest tile.</summary>
    public readonly RelTile3i Size;
    public readonly ImmutableArray<IoPortTemplate> Ports;
    public readonly EntityLayoutParams LayoutParams;

    public EntityLayout(RelTile3i size, ImmutableArray<IoPortTemplate> ports, EntityLayoutParams layoutParams) {
      Size = size;
      Ports = ports;
      LayoutParams = layoutParams;
    }
  }

  /// <summary>
  /// Reads the ASCII layouts: each cell is three characters; "[n]" is a tile of height n, and a
  /// port is a letter, a shape char and an arrow (&gt; &lt; v ^). A port whose arrow points at a
  /// tile is an input, one whose arrow points away from a tile an output. Y grows upwards.
  /// </summary>
  public sealed class EntityLayoutParser {
    private readonly ProtosDb m_protosDb;
    public EntityLayoutParser(ProtosDb protosDb) { m_protosDb = protosDb; }

    public EntityLayout ParseLayoutOrThrow(EntityLayoutParams layoutParams, params string[] rows) {
      int height = rows.Length;
      int width = rows.Max(r => (r.Length + 2) / 3);
      string cell(int x, int y) => (y < 0 || y >= height || x < 0 || x >= width) ? "   " : rows[y].PadRight(width * 3).Substring(x * 3, 3);
      bool isTile(int x, int y) => cell(x, y)[0] == '[';
      var shapes = m_protosDb.All<IoPortShapeProto>().ToDictionary(s => s.LayoutChar);
      var ports = new List<IoPortTemplate>();
      int minX = int.MaxValue, maxX = -1, minY = int.MaxValue, maxY = -1, maxZ = 0;
      for (int y = 0; y < height; y++) {
        for (int x = 0; x < width; x++) {
          string c = cell(x, y);
          if (string.IsNullOrWhiteSpace(c)) {
            continue;
          }
          if (isTile(x, y)) {
            minX = Math.Min(minX, x); maxX = Math.Max(maxX, x); minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
            maxZ = Math.Max(maxZ, c[1] - '0');
            continue;
          }
          char name = c.FirstOrDefault(char.IsAsciiLetterUpper);
          char shapeChar = c.FirstOrDefault(shapes.ContainsKey);
          char arrow = c.FirstOrDefault(ch => "<>v^".Contains(ch));
          if (name == default || shapeChar == default || arrow == default) {
            throw new InvalidOperationException($"Invalid layout cell '{c}' at {x}, {y}.");
          }
          int dx = arrow == '>' ? 1 : arrow == '<' ? -1 : 0;
          int dy = arrow == 'v' ? 1 : arrow == '^' ? -1 : 0;
          IoPortType type;
          if (isTile(x + dx, y + dy)) {
            type = IoPortType.Input;
            dx = -dx;
            dy = -dy;
          } else if (isTile(x - dx, y - dy)) {
            type = IoPortType.Output;
          } else {
            throw new InvalidOperationException($"Port '{name}' at {x}, {y} is beside no tile.");
          }
          // The direction points away from the building; rows go down while Y goes up.
          var direction = dx == 1 ? Direction90.PlusX : dx == -1 ? Direction90.MinusX : dy == 1 ? Direction90.MinusY : Direction90.PlusY;
          var spec = new PortSpec(name, type, shapes[shapeChar], false);
          ports.Add(new IoPortTemplate(spec, new RelTile3i(x, height - 1 - y, 0), direction));
        }
      }
      var size = maxX < 0 ? default : new RelTile3i(maxX - minX + 1, maxY - minY + 1, maxZ);
      return new EntityLayout(size, ports.ToImmutableArray(), layoutParams);
    }
  }

  public class LayoutEntityProto : Proto {
    public readonly EntityLayout Layout;
    public readonly EntityCosts Costs;
    public readonly Gfx Graphics;
    public readonly ImmutableArray<IoPortTemplate> InputPorts;
    public readonly ImmutableArray<IoPortTemplate> OutputPorts;

    public LayoutEntityProto(ID id, Str strings, EntityLayout layout, EntityCosts costs, Gfx graphics) : base(id, strings) {
      Layout = layout;
      Costs = costs;
      Graphics = graphics;
      InputPorts = layout.Ports.Where(p => p.Type == IoPortType.Input).ToImmutableArray();
      OutputPorts = layout.Ports.Where(p => p.Type == IoPortType.Output).ToImmutableArray();
    }

    public struct VisualizedLayers { }

    public sealed class Gfx {
      public readonly string PrefabPath;
      public readonly Option<string> CustomIconPath;
      public readonly ImmutableArray<ToolbarEntryData> Categories;

      public Gfx(string prefabPath, RelTile3f prefabOrigin = default, Option<string> customIconPath = default, ColorRgba color = default,
          bool useSemiTransparentMaterial = false, VisualizedLayers? visualizedLayers = null, ImmutableArray<ToolbarEntryData>? categories = null,
          bool useInstancedRendering = false, bool hideInUi = false, string instancedRenderingMaterialPath = null,
          IReadOnlyDictionary<string, string> materialReplacements = null, ImmutableArray<string> searchTags = default,
          string iconOverride = null, int maxRenderedInstances = int.MaxValue, bool castShadows = false, bool receiveShadows = false,
          AngleDegrees1f? iconRotation = null, bool disableOcclusion = false, bool isDecal = false) {
        PrefabPath = prefabPath;
        CustomIconPath = customIconPath;
        Categories = categories ?? ImmutableArray<ToolbarEntryData>.Empty;
      }
    }
  }
}
