/*
 * Each test rebuilds one small battle scene through BuildField, then reads the static
 * UnitGrid.TheGrid through GetGridPosition, so every check depends on the scene that the GameTest
 * constructor reset and BuildField just built. The tests cover how positions map to cells, each
 * cell's eight connections, heights and obstacles taken from the colliders below, the occupy and
 * unoccupy bookkeeping done with ThreadedMovement, and one path search across a pair of linked
 * portals. Cell and CellsHolding are lookup and counting helpers shared by the tests.
 */
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

// UnitGrid: the cell grid that the crowd simulation, combat and projectiles stand on.
public class UnitGridTests : GameTest
{
    // As a battle scene holds it: a 300-cell grid with its corner at (-50, 0, -50) over flat ground
    // (top at y 0), a wall 3 high over world x 100..101, z 140..160 on an obstacle layer, and a
    // block 1 high over x and z 50..56. `more` adds objects to the same scene.
    static void BuildField(Action more = null)
    {
        Engine.Build(() =>
        {
            // The ground's centre is at y -5 and it is 10 high, so its top lies at y 0; being 400
            // wide around 100, it spans -100..300 and covers the whole grid.
            Box("Ground", 8, new Vector3(100, -5, 100), new Vector3(400, 10, 400));
            // Centre 100.5 and width 1 give x 100..101, height 3 around 1.5 gives y 0..3, and 20
            // around z 150 gives z 140..160, all on layer 9.
            Box("Wall", 9, new Vector3(100.5f, 1.5f, 150), new Vector3(1, 3, 20));
            // Width 6 around 53 gives x and z 50..56, and height 1 around 0.5 puts its top at y 1,
            // on layer 8 like the ground.
            Box("Block", 8, new Vector3(53, 0.5f, 53), new Vector3(6, 1, 6));
            var go = new GameObject("Grid");
            go.transform.position = new Vector3(-50, 0, -50);
            // (1 << 8) | (1 << 9) is 256 + 512 = 768, a mask holding both the ground's and the
            // wall's layers.
            go.AddComponent<UnitGrid>().GroundLayers = (1 << 8) | (1 << 9);
            more?.Invoke();
        });
    }

    static void Box(string name, int layer, Vector3 position, Vector3 scale)
    {
        var go = new GameObject(name);
        go.layer = layer;
        go.AddComponent<BoxCollider>();
        go.transform.position = position;
        go.transform.localScale = scale;
    }

    /// <summary>
    /// The y of the probe is 0, so only x and z choose the cell.
    /// </summary>
    static UnitGrid.GridPoint Cell(float x, float z) => UnitGrid.TheGrid[UnitGrid.GetGridPosition(new Vector3(x, 0, z))];

    [Fact]
    public void APositionMapsToTheCellHoldingItAndOffGridPositionsToTheBorder()
    {
        BuildField();
        Assert.Equal(300 * 300, UnitGrid.TheGrid.Length);
        foreach (var p in new[] { new Vector3(-49.8f, 40, -49.9f), new Vector3(123.7f, -3, 45.1f), new Vector3(249.9f, 0, 0.5f), new Vector3(7, 0, 249.5f) })
        {
            // A cell's Position stores world x in its x and world z in its y.
            Vector2 centre = UnitGrid.TheGrid[UnitGrid.GetGridPosition(p)].Position;
            Assert.InRange(Mathf.Abs(centre.x - p.x), 0, 0.5f);
            Assert.InRange(Mathf.Abs(centre.y - p.z), 0, 0.5f);
        }
        // Far-off positions clamp to the border cells, whose centres sit half a cell inside the
        // edge: -50 + 0.5 = -49.5 and 250 - 0.5 = 249.5.
        Assert.Equal(new Vector2(-49.5f, -49.5f), Cell(-1e6f, -1e6f).Position);
        Assert.Equal(new Vector2(249.5f, 249.5f), Cell(1e6f, 1e6f).Position);
        Assert.Equal(new Vector2(-49.5f, 249.5f), Cell(-60, 1e6f).Position);
        Assert.Equal(new Vector2(100, 100), new Vector2(UnitGrid.ActualCenter.x, UnitGrid.ActualCenter.z));
    }

    [Fact]
    public void ConnectionsAreTheEightAdjacentCellsAndStayOnTheGridAtACorner()
    {
        BuildField();
        int inner = UnitGrid.GetGridPosition(new Vector3(20.5f, 0, 30.5f));
        var cell = UnitGrid.TheGrid[inner];
        Assert.Equal(8, new HashSet<int>(cell.Connections).Count);
        foreach (int c in cell.Connections)
        {
            Vector2 d = UnitGrid.TheGrid[c].Position - cell.Position;
            Assert.Equal(1f, Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y)));
        }

        int corner = UnitGrid.GetGridPosition(new Vector3(-50, 0, -50));
        // The corner still lists eight connections, but only three distinct ones besides its own
        // index, and every index stays inside the array.
        Assert.Equal(8, UnitGrid.TheGrid[corner].Connections.Length);
        var real = new HashSet<int>();
        foreach (int c in UnitGrid.TheGrid[corner].Connections)
        {
            Assert.InRange(c, 0, UnitGrid.TheGrid.Length - 1);
            if (c != corner) real.Add(c);
        }
        Assert.Equal(3, real.Count);
    }

    [Fact]
    public void HeightsAndObstaclesComeFromWhatStandsBelow()
    {
        BuildField();
        var open = Cell(0.5f, 0.5f);
        Assert.Equal(0f, open.GroundHeight, 3);
        Assert.Equal(Vector3.up, open.GroundNorm);
        Assert.False(open.Occupied);
        // The block raises the cell's height to 1 yet leaves the cell free, and a cell at its edge
        // has no obstacle near.
        var block = Cell(53.5f, 53.5f);
        Assert.Equal(1f, block.GroundHeight, 3);
        Assert.False(block.Occupied);
        Assert.False(Cell(50.5f, 53.5f).ObNear);

        int wall = UnitGrid.GetGridPosition(new Vector3(100.5f, 0, 150.5f));
        Assert.Equal(3f, UnitGrid.TheGrid[wall].GroundHeight, 3);
        Assert.True(UnitGrid.TheGrid[wall].Occupied);
        Assert.False(Cell(99.5f, 150.5f).Occupied);
        // Cells up to 4 cells from the wall cell (104.5 against 100.5) list it as a near obstacle,
        // while one 10 cells off lists none.
        foreach (var near in new[] { Cell(99.5f, 150.5f), Cell(97.5f, 152.5f), Cell(104.5f, 150.5f) })
        {
            Assert.Contains(wall, near.NearObstacles);
            Assert.True(near.ObNear);
        }
        foreach (var far in new[] { Cell(110.5f, 150.5f), open })
        {
            Assert.Empty(far.NearObstacles);
            Assert.False(far.ObNear);
        }
        // GridCenter holds the grid's corner in x and z and a height above the wall's top.
        Assert.True(UnitGrid.GridCenter.y > 3);
        Assert.Equal(new Vector2(-50, -50), new Vector2(UnitGrid.GridCenter.x, UnitGrid.GridCenter.z));
    }

    [Fact]
    public void UnoccupyRemovesAUnitFromEveryCellThatOccupyGaveIt()
    {
        ThreadedMovement movement = null;
        BuildField(() =>
        {
            movement = new GameObject("Movement").AddComponent<ThreadedMovement>();
            movement.Cam = new GameObject("Camera").transform;
        });
        var a = new CharacterRenderer.CharacterTransform();
        var b = new CharacterRenderer.CharacterTransform();
        int spot = UnitGrid.GetGridPosition(new Vector3(20.5f, 0, 30.5f));
        int corner = UnitGrid.GetGridPosition(new Vector3(-50, 0, -50));
        // Radius 2 covers 5 × 5 = 25 cells, radius 1 at the corner keeps only the 2 × 2 = 4 cells
        // on the grid, and b's radius 1 covers 9: hence 25 + 4 for a.
        movement.OccupyPosition(spot, a, 2, false);
        movement.OccupyPosition(corner, a, 1, false);
        movement.OccupyPosition(UnitGrid.GetGridPosition(new Vector3(22.5f, 0, 30.5f)), b, 1, false);
        Assert.Equal(25 + 4, CellsHolding(a));

        UnitGrid.UnoccupyPosition(spot, a, 2);
        UnitGrid.UnoccupyPosition(corner, a, 1);
        Assert.Equal(0, CellsHolding(a));
        Assert.Equal(9, CellsHolding(b));

        // Unoccupying a spot a second time must leave b's cells alone and leave no DoneSpread flag
        // set in any cell.
        UnitGrid.UnoccupyPosition(spot, a, 2);
        Assert.Equal(9, CellsHolding(b));
        Assert.All(UnitGrid.TheGrid, g => Assert.False(g.DoneSpread));
    }

    [Fact]
    public void APathToATargetBesideAPortalDoesNotCrossToAPortalTheSearchNeverReached()
    {
        ThreadedMovement movement = null;
        Portal near = null, far = null;
        BuildField(() =>
        {
            movement = new GameObject("Movement").AddComponent<ThreadedMovement>();
            movement.Cam = new GameObject("Camera").transform;
            near = new GameObject("PortalNear").AddComponent<Portal>();
            far = new GameObject("PortalFar").AddComponent<Portal>();
            (near.ConnectingPortal, far.ConnectingPortal) = (far, near);
            near.transform.position = new Vector3(99.5f, 0, 99.5f);
            far.transform.position = new Vector3(30.5f, 0, 30.5f);
        });
        Engine.Run(1);
        // Each soldier starts with an empty path, its own cell as LastClear and NeedPath set.
        SpriteManager.Soldier Soldier(float z) => new SpriteManager.Soldier
        {
            Trans = new CharacterRenderer.CharacterTransform { Position = new Vector3(100.5f, 0, z) },
            Path = new List<int>(), LastClear = UnitGrid.GetGridPosition(new Vector3(100.5f, 0, z)), NeedPath = true,
        };
        // The target stands just past the near portal; the unit comes from 20 cells south.
        SpriteManager.Soldier unit = Soldier(80.5f);
        // The enemy stands at z 100.5, one cell past the near portal's row at 99.5, so the search
        // finds it beside the portal.
        unit.Enemy = Soldier(100.5f);
        ThreadedMovement.Units.Add(unit);
        movement.PathFind(0);
        Assert.NotEmpty(unit.Path);
        // The far portal's cell must be absent from the path.
        Assert.DoesNotContain(far.GridPoint, unit.Path);
    }

    static int CellsHolding(CharacterRenderer.CharacterTransform unit)
    {
        int cells = 0;
        foreach (var g in UnitGrid.TheGrid)
            if (g.AllUnits.Contains(unit)) cells++;
        return cells;
    }
}
