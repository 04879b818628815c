/*
 * Adds an input or output port to a MachineProto that is not yet initialized by rebuilding its
 * layout with reflection. Both public methods delegate to AddPort. AddPort reads the private
 * Layout, picks a free port letter, takes the given position or searches the edge tiles for a free
 * one, and then builds a new EntityLayout from the old ports plus the new one. It writes Layout,
 * InputPorts and OutputPorts back so all three agree. Any failure surfaces as
 * InvalidOperationException.
 */
using System;
using System.Linq;
using Mafi;
using Mafi.Collections;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Ports.Io;

namespace LivestockAndAgricultureMOD {
  /// <summary>
  /// Extension methods for MachineProto to dynamically add I/O ports.
  /// </summary>
  internal static class MachineProtoExtensions {
    /// <summary>
    /// Without a position, the search tries the left column (x = 0) and then the top row. It
    /// returns the same proto, so calls can be chained.
    /// </summary>
    public static MachineProto AddInputPort(
      this MachineProto proto,
      IoPortShapeProto portShape,
      RelTile3i? position = null,
      Direction90? direction = null)
    {
      return AddPort(proto, IoPortType.Input, portShape, position, direction);
    }
    
    /// <summary>
    /// Without a position, the search tries the right column and then the bottom row (y = 0).
    /// </summary>
    public static MachineProto AddOutputPort(
      this MachineProto proto,
      IoPortShapeProto portShape,
      RelTile3i? position = null,
      Direction90? direction = null)
    {
      return AddPort(proto, IoPortType.Output, portShape, position, direction);
    }
    
    private static MachineProto AddPort(
      MachineProto proto,
      IoPortType portType,
      IoPortShapeProto portShape,
      RelTile3i? position,
      Direction90? direction)
    {
      // The port can be added only before initialization; after that the proto is rejected.
      if (proto.IsInitialized) {
        throw new InvalidOperationException(
          $"Cannot modify proto {proto.Id} - it has already been initialized");
      }
      
      EntityLayout layout;
      try {
        layout = proto.UniversalGetPrivatePropertyDeep<EntityLayout>("Layout");
      } catch (Exception ex) {
        throw new InvalidOperationException(
          $"Could not access Layout field on {proto.GetType().Name}. Searched type hierarchy but field was not found.", ex);
      }
      
      // The letter is picked from the layout as it stands, before the new port exists.
      char portName = GetNextAvailablePortName(layout, portType);
      
      RelTile3i portPosition;
      PortPlacement placement;
      Direction90 portDirection;
      
      // With an explicit position, the direction defaults to MinusX wherever that position lies,
      // and the placement set here is not used again.
      if (position.HasValue) {
        portPosition = position.Value;
        placement = PortPlacement.Left;
        portDirection = direction ?? Direction90.MinusX;
      } else {
        portPosition = FindAvailablePortPosition(layout, portType, out placement);
        portDirection = direction ?? GetPortDirection(placement);
      }
      
      // PortsCanOnlyConnectToTransports is copied from the current layout params, so the new port
      // follows the same connection rule as the others.
      var newPortTemplate = new IoPortTemplate(
        new PortSpec(portName, portType, portShape, layout.LayoutParams.PortsCanOnlyConnectToTransports),
        portPosition,
        portDirection
      );
      
      // The existing ports are copied in order and the new one goes last, so the earlier ports
      // keep their order in the new array.
      var allPorts = layout.Ports;
      var newPortsList = new Lyst<IoPortTemplate>();
      foreach (var port in allPorts) {
        newPortsList.Add(port);
      }
      newPortsList.Add(newPortTemplate);
      var newPortsArray = newPortsList.ToImmutableArray();
      
      try {
        // Every field except the ports is reused from the old layout, and expectedSize is null.
        var newLayout = new EntityLayout(
          sourceLayoutStr: layout.SourceLayoutStr,
          layoutTiles: layout.LayoutTiles,
          terrainVertices: layout.TerrainVertices,
          ports: newPortsArray,
          layoutParams: layout.LayoutParams,
          collapseVerticesThreshold: layout.CollapseVerticesThreshold,
          originTile: layout.OriginTile,
          expectedSize: null
        );
        
        proto.UniversalSetPrivateProperty("Layout", newLayout);
        
        // Both arrays are rebuilt from the whole new layout rather than appended to, so they stay
        // consistent with Layout.
        var inputPortsArray = ImmutableArray.ToImmutableArray(
          newLayout.Ports.Where(pt => pt.Type == IoPortType.Input));
        var outputPortsArray = ImmutableArray.ToImmutableArray(
          newLayout.Ports.Where(pt => pt.Type == IoPortType.Output));
        
        proto.UniversalSetPrivateProperty("InputPorts", inputPortsArray);
        proto.UniversalSetPrivateProperty("OutputPorts", outputPortsArray);
      } catch (Exception ex) {
        throw new InvalidOperationException(
          $"Could not create new EntityLayout or set properties on {proto.GetType().Name}. Error: {ex.Message}", ex);
      }
      
      return proto;
    }
    
    private static RelTile3i FindAvailablePortPosition(
      EntityLayout layout,
      IoPortType portType,
      out PortPlacement placement)
    {
      // For a layout 5 tiles wide, inputs search column x = 0 and outputs search column x = 4.
      int edgeX = (portType == IoPortType.Input) ? 0 : layout.LayoutSize.X - 1;
      
      var edgePlacement = (portType == IoPortType.Input) ? PortPlacement.Left : PortPlacement.Right;
      
      // Only x and y are compared, so a port at any height on a tile marks that tile as taken.
      var usedPositions = new System.Collections.Generic.HashSet<(int x, int y)>();
      
      foreach (var port in layout.Ports) {
        usedPositions.Add((port.RelativePosition.X, port.RelativePosition.Y));
      }
      
      var tilesByY = new System.Collections.Generic.HashSet<int>();
      var tilesByCoord = new System.Collections.Generic.Dictionary<(int x, int y), LayoutTile>();
      
      foreach (var tile in layout.LayoutTiles) {
        tilesByCoord[(tile.Coord.X, tile.Coord.Y)] = tile;
        if (tile.Coord.X == edgeX) {
          tilesByY.Add(tile.Coord.Y);
        }
      }
      
      // Edge tiles are tried from the lowest y upward. With tiles at y 0 to 3 and ports at y 0 and
      // 1, the result is y = 2.
      foreach (int y in tilesByY.OrderBy(y => y)) {
        if (!usedPositions.Contains((edgeX, y))) {
          placement = edgePlacement;
          // The height of the returned position is always 0.
          return new RelTile3i(edgeX, y, 0);
        }
      }
      
      // This fallback runs only when every tile in the edge column already has a port. Inputs then
      // use the last row (y = LayoutSize.Y - 1) and outputs use row 0.
      int backY = (portType == IoPortType.Input) ? layout.LayoutSize.Y - 1 : 0;
      var backPlacement = (portType == IoPortType.Input) ? PortPlacement.Top : PortPlacement.Bottom;
      
      var backXPositions = new System.Collections.Generic.HashSet<int>();
      foreach (var kvp in tilesByCoord) {
        if (kvp.Key.y == backY) {
          backXPositions.Add(kvp.Key.x);
        }
      }
      
      // Tiles in the row are tried from the lowest x upward.
      foreach (int x in backXPositions.OrderBy(x => x)) {
        if (!usedPositions.Contains((x, backY))) {
          placement = backPlacement;
          return new RelTile3i(x, backY, 0);
        }
      }
      
      // This is reached only when both the edge column and the fallback row are full.
      throw new InvalidOperationException(
        $"Cannot add {portType} port to {layout}: No available positions.");
    }
    
    /// <summary>
    /// Inputs are given letters from A upward and outputs from Z downward, skipping every letter
    /// that a port of either kind already uses.
    /// </summary>
    private static char GetNextAvailablePortName(EntityLayout layout, IoPortType portType) {
      var usedNames = new System.Collections.Generic.HashSet<char>();
      foreach (var port in layout.Ports) {
        // Names are checked against ports of both types, so an input and an output never share a
        // letter.
        usedNames.Add(port.Name);
      }
      
      // If the layout already has ports A, B and Z, a new input gets C and a new output gets Y.
      if (portType == IoPortType.Input) {
        for (char c = 'A'; c <= 'Z'; c++) {
          if (!usedNames.Contains(c)) {
            return c;
          }
        }
      }
      
      if (portType == IoPortType.Output) {
        for (char c = 'Z'; c >= 'A'; c--) {
          if (!usedNames.Contains(c)) {
            return c;
          }
        }
      }
      
      // An output search that reaches this line has found all 26 letters in use.
      throw new InvalidOperationException(
        $"No available port names for type {portType}. All letters A-Z are used.");
    }
    
    /// <summary>
    /// Points the port outward from the side where the search found it. It is used only when
    /// neither a position nor a direction was given.
    /// </summary>
    private static Direction90 GetPortDirection(PortPlacement placement) {
      switch (placement) {
        case PortPlacement.Left:
          return Direction90.MinusX;
        case PortPlacement.Right:
          return Direction90.PlusX;
        case PortPlacement.Top:
          return Direction90.PlusY;
        case PortPlacement.Bottom:
          return Direction90.MinusY;
        default:
          throw new ArgumentOutOfRangeException(nameof(placement));
      }
    }
    
    /// <summary>
    /// Records which side the search chose; its only use is to pick the default direction.
    /// </summary>
    private enum PortPlacement {
      Left,
      Right,
      Top,
      Bottom
    }
  }
}
