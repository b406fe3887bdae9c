/*
 * Keeps a uniform grid of 96-unit cells over the stage's enemies, so proximity queries scan only
 * nearby cells. Update empties every cell list and re-inserts each enemy by its current position,
 * so queries reflect positions as of the last Update. The query methods turn a radius into a range
 * of cells and read the lists under keys packed by PairID. They then filter by true squared
 * distance. The sorting query uses the class itself as comparer against a stored origin.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace ZombieFootball.Logic
{
    class EntityHash : IComparer<Entity>
    {
        /// <summary>
        /// Result buffer reused by GetNearEntities: each call clears it, so a caller must finish
        /// with a returned list before the next query.
        /// </summary>
        private List<Entity> entitiesList = new List<Entity>();

        private const float CellSize = 96;

        private const float CellSizeInv = 1 / CellSize;

        /// <summary>
        /// Maps a cell key to the enemies in that cell; lists are cleared rather than removed, so
        /// buckets are reused from one Update to the next.
        /// </summary>
        private Dictionary<long, List<Entity>> hash;

        private Stage stage;

        private Vector2 sortSourcePosition;

        public EntityHash(Stage stage)
        {
            hash = new Dictionary<long, List<Entity>>(1024);
            this.stage = stage;
        }

        public void Update()
        {
            FillHash();
        }

        private void AddEntity(Entity entity)
        {
            // The cast truncates toward zero, so positions from -95 to 95 all map to column 0;
            // queries use the same cast, so lookups stay consistent.
            int col = (int)(entity.Position.X * CellSizeInv);
            int row = (int)(entity.Position.Y * CellSizeInv);
            long id = PairID.GetHash(col, row);
            List<Entity> values;
            if (!hash.TryGetValue(id, out values))
            {
                values = new List<Entity>(20);
                hash.Add(id, values);
            }
            values.Add(entity);
        }

        private void FillHash()
        {
            foreach (var list in hash.Values)
            {
                list.Clear();
            }
            foreach (var enemy in stage.Enemies)
            {
                AddEntity(enemy);
            }
        }

        public List<Entity> GetNearEntities(Entity e, float radius)
        {
            return GetNearEntities(e, radius, false);
        }

        public List<Entity> GetNearEntities(Entity e, float radius, bool sort)
        {
            entitiesList.Clear();
            float radiusSquared = radius * radius;
            // Example: at (200, 50) with radius 100, columns run from 1 to 3 and rows from 0 to 1;
            // the cells only bound the search, and the distance test below decides membership.
            int col1 = (int)((e.Position.X - radius) * CellSizeInv);
            int col2 = (int)((e.Position.X + radius) * CellSizeInv);
            int row1 = (int)((e.Position.Y - radius) * CellSizeInv);
            int row2 = (int)((e.Position.Y + radius) * CellSizeInv);
            for (int col = col1; col <= col2; col++)
            {
                for (int row = row1; row <= row2; row++)
                {
                    long id = PairID.GetHash(col, row);
                    List<Entity> list;
                    if (hash.TryGetValue(id, out list))
                    {
                        foreach (var enemy in list)
                        {
                            // The querying entity is excluded by reference; the bound is
                            // inclusive, so an enemy exactly at the radius counts.
                            if (enemy != e && Vector2.DistanceSquared(enemy.Position, e.Position) <= radiusSquared)
                            {
                                entitiesList.Add(enemy);
                            }
                        }
                    }
                }
            }
            if (sort)
            {
                // Compare reads this field, so it must be set before Sort; the list ends up
                // nearest first.
                sortSourcePosition = e.Position;
                entitiesList.Sort(this);
            }
            return entitiesList;
        }

        public Entity GetNearestEnemy(Entity e, float radius)
        {
            int col1 = (int)((e.Position.X - radius) * CellSizeInv);
            int col2 = (int)((e.Position.X + radius) * CellSizeInv);
            int row1 = (int)((e.Position.Y - radius) * CellSizeInv);
            int row2 = (int)((e.Position.Y + radius) * CellSizeInv);
            Entity nearest = null;
            // Starting the best distance at the radius squared limits results to the radius, and
            // with no enemy inside, null is returned. Because the test uses <=, a tie goes to the
            // enemy scanned later.
            float minDistanceSquared = radius * radius;
            for (int col = col1; col <= col2; col++)
            {
                for (int row = row1; row <= row2; row++)
                {
                    long id = PairID.GetHash(col, row);
                    List<Entity> list;
                    if (hash.TryGetValue(id, out list))
                    {
                        foreach (var enemy in list)
                        {
                            if (enemy != e)
                            {
                                float distanceSquared = Vector2.DistanceSquared(enemy.Position, e.Position);
                                if (distanceSquared <= minDistanceSquared)
                                {
                                    minDistanceSquared = distanceSquared;
                                    nearest = enemy;
                                }
                            }
                        }
                    }
                }
            }
            return nearest;
        }

        private void RunHash()
        {
        }

        #region IComparer<Entity> Members

        /// <summary>
        /// Orders by squared distance from sortSourcePosition, ascending; squaring keeps the same
        /// order as real distances.
        /// </summary>
        int IComparer<Entity>.Compare(Entity x, Entity y)
        {
            float dy = Vector2.DistanceSquared(y.Position, sortSourcePosition);
            float dx = Vector2.DistanceSquared(x.Position, sortSourcePosition);
            return dx.CompareTo(dy);
        }

        #endregion
    }

    /// <summary>
    /// The long and the two ints share the same eight bytes, so writing both ints yields a single
    /// long key, and writing the long splits one back into two ints.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct PairID
    {
        [FieldOffset(0)]
        private long ID;
        [FieldOffset(0)]
        private int lowID;
        [FieldOffset(4)]
        private int highID;

        /// <summary>
        /// Orders the pair first, so (3, 7) and (7, 3) give the same id.
        /// </summary>
        public static long GetId(int id1, int id2)
        {
            PairID id;
            // C# requires every field of a local struct to be assigned before it is read, so ID is
            // set too and then overwritten by the two ints.
            id.ID = 0;
            if (id1 > id2)
            {
                id.lowID = id2;
                id.highID = id1;
            }
            else
            {
                id.lowID = id1;
                id.highID = id2;
            }
            return id.ID;
        }

        /// <summary>
        /// Keeps argument order, unlike GetId, so (col, row) and (row, col) get different keys.
        /// </summary>
        public static long GetHash(int value1, int value2)
        {
            PairID id;
            id.ID = 0;
            id.lowID = value1;
            id.highID = value2;
            return id.ID;
        }

        public static void GetIds(long id, out int id1, out int id2)
        {
            PairID pid;
            pid.lowID = 0;
            pid.highID = 0;
            pid.ID = id;

            id1 = pid.lowID;
            id2 = pid.highID;
        }
    }
}
