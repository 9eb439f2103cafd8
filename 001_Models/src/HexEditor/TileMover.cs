using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace HexEditor
{
    /// <summary>
    /// Walks this object over HexTile objects along a queue of tile coordinates. It switches
    /// between per-frame walking in Update and coroutine-driven jumps whenever consecutive tiles
    /// differ in y.
    /// </summary>
    public class TileMover : MonoBehaviour
    {
        public float moveSpeed = 5f;
        public bool useAccelerationMovement = false; // Enable or disable acceleration speed change
        public float accelerationTime = 0.5f; // Acceleration time
        public float decelerationTime = 0.5f; // Deceleration time
        public float tileArrivalWaitTime = 0.2f; // Waiting time after reaching a tile

        public float jumpHeight = 2f; // The height of the jump

        /// <summary>
        /// This field serves as both the current and the target coordinate: CurrentTileCoordinates
        /// returns it, and a move overwrites it with the destination as soon as the move starts.
        /// </summary>
        private Vector3Int targetTileCoordinates;
        private bool isMoving = false;
        private HexTileManager hexTileManager;
        private HexTile currentTile; // The tile the player is currently on
        private Queue<Vector3Int> pathQueue;
        private List<Vector3Int> pathList; // To track overall path for coordinate output
        public PlayerState playerState; // The player's current state
        private PathVisualizer pathVisualizer;
        private float currentSpeed; // Current movement speed
        private float journeyLength; // Total journey distance
        private float startTime; // When the movement started
        private bool isOnStep; // Whether the player is currently moving on a step
        private bool isWaiting; // Whether the player is currently waiting at a step

        private void Start()
        {
            hexTileManager = FindObjectOfType<HexTileManager>();

            if (hexTileManager == null)
            {
                Debug.LogError("HexTileManager not found in the scene.");
            }

            pathVisualizer = FindObjectOfType<PathVisualizer>();

            if (pathVisualizer == null)
            {
                Debug.LogError("PathVisualizer component not found.");
            }

            // Initialize current tile
            currentTile = FindTileAtCoordinatesIgnoreY(targetTileCoordinates.x, targetTileCoordinates.z);
            if (currentTile == null)
            {
                Debug.LogError("Initial tile not found.");
            }

            // The initial state is idle
            playerState = PlayerState.Idle;
            Debug.Log($"Player State: {playerState}");
        }

        private void Update()
        {
            // isWaiting is true from the pause before a jump until the pause after landing, and the
            // jump coroutine sets the position itself. This check keeps the per-frame movers from
            // fighting the jump.
            if (isMoving && pathQueue != null && pathQueue.Count > 0 && !isWaiting)
            {
                if (useAccelerationMovement)
                {
                    AcceleratedMoveTowardsTarget();
                }
                else
                {
                    MoveTowardsTarget();
                }
            }
        }

        /// <summary>
        /// Gets the current tile coordinates.
        /// </summary>
        public Vector3Int CurrentTileCoordinates => targetTileCoordinates;

        /// <summary>
        /// Sets the current tile coordinates.
        /// </summary>
        /// <param name="newCoordinates">New coordinates</param>
        public void SetCurrentTileCoordinates(Vector3Int newCoordinates)
        {
            targetTileCoordinates = newCoordinates;
        }

        // Start moving to the specified tile
        public void MoveToTile(Vector3Int tileCoordinates)
        {
            // A command that arrives while walking or around a jump is dropped, not queued.
            if (isMoving || isWaiting)
                return; // Prevent new move commands during movement

            // This compares all three components, y included, so the same x and z with another y
            // does not count as the current tile.
            if (tileCoordinates == CurrentTileCoordinates)
            {
                Debug.Log("Target tile is the same as the current tile. No movement required.");
                return; // No movement needed if the target is the current tile
            }

            // Adjacency here also requires the target's y to equal the current y, because the
            // generated neighbours copy y from the source.
            if (IsAdjacentIgnoreY(CurrentTileCoordinates, tileCoordinates))
            {
                HexTile targetTile = FindTileAtCoordinatesIgnoreY(tileCoordinates.x, tileCoordinates.z);
                if (targetTile != null && !targetTile.isNotPassable)
                {
                    Debug.Log($"Moving to adjacent tile: {tileCoordinates}");
                    // Directly move to adjacent tile without pathfinding
                    pathQueue = new Queue<Vector3Int>();
                    pathQueue.Enqueue(tileCoordinates);
                    // This is a separate list copy, so dequeuing while walking leaves pathList
                    // intact until arrival clears it.
                    pathList = new List<Vector3Int>(pathQueue);
                    HexTile startTile = FindTileAtCoordinatesIgnoreY(CurrentTileCoordinates.x, CurrentTileCoordinates.z);
                    targetTileCoordinates = tileCoordinates;
                    isMoving = true;
                    playerState = PlayerState.Moving;
                    Debug.Log($"Player State: {playerState}");
                    if (startTile != null)
                    {
                        if (startTile.TileCoordinates.y == targetTile.TileCoordinates.y)
                        {
                            Debug.Log($"平地: {startTile.TileCoordinates} to {targetTile.TileCoordinates}");
                        }
                        else
                        {
                            Debug.Log($"段差: {startTile.TileCoordinates} to {targetTile.TileCoordinates}, World Coordinates: {startTile.transform.position} to {targetTile.transform.position}");
                            StartCoroutine(WaitAndJumpToTile(startTile, targetTile));
                        }
                    }
                }
                else
                {
                    Debug.Log("Target tile is not passable.");
                }
            }
            else
            {
                List<Vector3Int> path = FindPath(CurrentTileCoordinates, tileCoordinates);
                if (path != null && path.Count > 0)
                {
                    // FindPath puts the start coordinate first. The first step therefore walks to
                    // the center of the tile already occupied before it leaves.
                    pathQueue = new Queue<Vector3Int>(path);
                    pathList = new List<Vector3Int>(pathQueue); // Clone for full path output
                    targetTileCoordinates = tileCoordinates;
                    isMoving = true;
                    playerState = PlayerState.Moving;
                    Debug.Log($"Player State: {playerState}");

                    // Each tile coordinate is converted to a world position for the drawn line.
                    // jumpHeight is passed along with the points.
                    pathVisualizer.DrawPath(path.ConvertAll(p => HexTileManager.TileToViewCoordinates(p, hexTileManager.tileSize, hexTileManager.PlaneHeight, hexTileManager.yScale)).ToArray(), jumpHeight);

                    DetectSteps(path);
                    // These reset the clock and speed for the accelerated mover. The
                    // constant-speed mover ignores both.
                    startTime = Time.time;
                    currentSpeed = 0f;
                }
                else
                {
                    Debug.LogError("Path not found. Cannot move.");
                }
            }
        }

        private void MoveTowardsTarget()
        {
            if (pathQueue.Count == 0) return;

            // Get the world position corresponding to the next target tile
            Vector3 targetPosition = HexTileManager.TileToViewCoordinates(pathQueue.Peek(), hexTileManager.tileSize, hexTileManager.PlaneHeight, hexTileManager.yScale);

            // Get the target tile at the next coordinates
            HexTile targetTile = FindTileAtCoordinatesIgnoreY(pathQueue.Peek().x, pathQueue.Peek().z);

            // Adjust Y position to center of the plane's mesh
            if (targetTile != null)
            {
                // Aim for half the mesh height above the tile's origin. For example, a tile at y 1
                // with a mesh 0.4 tall gives a target y of 1.2.
                targetPosition.y = targetTile.transform.position.y + (targetTile.GetComponent<MeshRenderer>().bounds.size.y / 2);
            }
            else
            {
                Debug.LogError("Target tile not found during movement. Stopping.");
                isMoving = false;
                playerState = PlayerState.Idle;
                Debug.Log($"Player State: {playerState}");
                pathVisualizer.ClearPath();
                return;
            }

            // Calculate the speed per frame for visualize movement
            float moveStep = moveSpeed * Time.deltaTime; // Adjust moveSpeed to control the mover speed
            // MoveTowards never overshoots and returns the exact target once it is within one
            // step. That is what makes the exact equality check below reliable.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveStep);

            // Detect if the player is on a step
            DetectStepDuringMove(targetTile);

            // Update the stroke path during movement
            UpdatePath();

            // Check if the player has reached the target tile's center
            if (transform.position == targetPosition)
            {
                // The head leaves the queue only on exact arrival, so until then Peek always names
                // the tile being walked to.
                pathQueue.Dequeue();
                if (pathQueue.Count > 0)
                {
                    HexTile nextTile = FindTileAtCoordinatesIgnoreY(pathQueue.Peek().x, pathQueue.Peek().z);
                    if (nextTile != null)
                    {
                        if (targetTile.TileCoordinates.y == nextTile.TileCoordinates.y)
                        {
                            Debug.Log($"平地: {targetTile.TileCoordinates} to {nextTile.TileCoordinates}");
                        }
                        else
                        {
                            Debug.Log($"段差: {targetTile.TileCoordinates} to {nextTile.TileCoordinates}, World Coordinates: {targetTile.transform.position} to {nextTile.transform.position}");
                            StartCoroutine(WaitAndJumpToTile(targetTile, nextTile));
                            // The next tile stays at the queue head. After the jump lands on it,
                            // the mover reaches its center at once and dequeues it then.
                            return; // Exit to wait for the jump to complete
                        }
                    }
                }

                if (pathQueue.Count == 0)
                {
                    isMoving = false;
                    currentTile = targetTile; // Update the current tile reference
                    playerState = PlayerState.Arrived;
                    Debug.Log($"Player State: {playerState}");
                    pathVisualizer.ClearPath();
                    pathList.Clear(); // Clear overall path for coordinate output
                }
                else
                {
                    // Wait for a short time before moving to the next tile
                    startTime = Time.time + tileArrivalWaitTime;
                }
            }
        }

        private void AcceleratedMoveTowardsTarget()
        {
            if (pathQueue.Count == 0) return;

            Vector3 startPosition = transform.position;
            Vector3 targetPosition = HexTileManager.TileToViewCoordinates(pathQueue.Peek(), hexTileManager.tileSize, hexTileManager.PlaneHeight, hexTileManager.yScale);

            // Get the target tile at the next coordinates
            HexTile targetTile = FindTileAtCoordinatesIgnoreY(pathQueue.Peek().x, pathQueue.Peek().z);

            // Adjust Y position to center of the plane's mesh
            if (targetTile != null)
            {
                targetPosition.y = targetTile.transform.position.y + (targetTile.GetComponent<MeshRenderer>().bounds.size.y / 2);
            }
            else
            {
                Debug.LogError("Target tile not found during movement. Stopping.");
                isMoving = false;
                playerState = PlayerState.Idle;
                Debug.Log($"Player State: {playerState}");
                pathVisualizer.ClearPath();
                return;
            }

            float distance = Vector3.Distance(startPosition, targetPosition);
            // Seconds at full speed. For example, a distance of 2 at speed 5 gives 0.4 s.
            float journeyDuration = distance / moveSpeed;

            // Calculate speed based on acceleration/deceleration
            float accelerationDistance = moveSpeed * accelerationTime / 2f; // Distance covered during acceleration
            float decelerationDistance = moveSpeed * decelerationTime / 2f;  // Distance covered during deceleration

            // While the elapsed time is below accelerationTime, speed ramps linearly from 0 toward
            // moveSpeed.
            if (Time.time - startTime < accelerationTime)
            {
                // Acceleration phase
                currentSpeed = Mathf.Lerp(0, moveSpeed, (Time.time - startTime) / accelerationTime);
            }
            else if (distance - Vector3.Distance(transform.position, targetPosition) >= accelerationDistance)
            {
                // Constant speed or deceleration phase
                currentSpeed = Mathf.Lerp(moveSpeed, 0, (Time.time - startTime - journeyDuration + decelerationTime) / decelerationTime);
            }
            else
            {
                // Constant speed phase
                currentSpeed = moveSpeed;
            }

            float moveStep = currentSpeed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveStep);

            // Detect if the player is on a step
            DetectStepDuringMove(targetTile);

            // Update the stroke path during movement
            UpdatePath();

            // Check if the player has reached the target tile's center
            if (transform.position == targetPosition)
            {
                pathQueue.Dequeue();
                if (pathQueue.Count > 0)
                {
                    HexTile nextTile = FindTileAtCoordinatesIgnoreY(pathQueue.Peek().x, pathQueue.Peek().z);
                    if (nextTile != null)
                    {
                        if (targetTile.TileCoordinates.y == nextTile.TileCoordinates.y)
                        {
                            Debug.Log($"平地: {targetTile.TileCoordinates} to {nextTile.TileCoordinates}");
                        }
                        else
                        {
                            Debug.Log($"段差: {targetTile.TileCoordinates} to {nextTile.TileCoordinates}, World Coordinates: {targetTile.transform.position} to {nextTile.transform.position}");
                            StartCoroutine(WaitAndJumpToTile(targetTile, nextTile));
                            return; // Exit to wait for the jump to complete
                        }
                    }
                }

                if (pathQueue.Count == 0)
                {
                    isMoving = false;
                    currentTile = targetTile; // Update the current tile reference
                    playerState = PlayerState.Arrived;
                    Debug.Log($"Player State: {playerState}");
                    pathVisualizer.ClearPath();
                    pathList.Clear(); // Clear overall path for coordinate output
                }
                else
                {
                    // Wait for a short time before moving to the next tile
                    startTime = Time.time + tileArrivalWaitTime;
                }
            }
        }

        private void UpdatePath()
        {
            // Create a new array to update the path during movement
            Vector3[] updatedPath = new Vector3[pathQueue.Count + 1];
            // The drawn line starts at the live position, so it shrinks as the object moves.
            updatedPath[0] = transform.position;
            int index = 1;
            foreach (var position in pathQueue)
            {
                Vector3 worldPosition = HexTileManager.TileToViewCoordinates(position, hexTileManager.tileSize, hexTileManager.PlaneHeight, hexTileManager.yScale);
                HexTile tile = FindTileAtCoordinatesIgnoreY(position.x, position.z);
                if (tile != null)
                {
                    // Queued points get the same surface lift as the walk target. Points without a
                    // tile keep the y from TileToViewCoordinates.
                    worldPosition.y = tile.transform.position.y + (tile.GetComponent<MeshRenderer>().bounds.size.y / 2);
                }
                updatedPath[index++] = worldPosition;
            }

            // Draw the updated path
            pathVisualizer.UpdatePath(updatedPath, jumpHeight);
        }

        public HexTile GetCurrentTile()
        {
            return currentTile;
        }

        // * フロアの作成時の探索用

        // Calculate the path from the starting tile to the target tile
        public List<Vector3Int> FindPath(Vector3Int start, Vector3Int goal)
        {
            // The adjacent shortcut skips the event-completion check applied in the search below.
            // It returns start and goal only.
            if (IsAdjacentIgnoreY(start, goal))
            {
                HexTile goalTile = FindTileAtCoordinatesIgnoreY(goal.x, goal.z);
                if (goalTile != null && !goalTile.isNotPassable)
                {
                    return new List<Vector3Int> { start, goal };
                }
                else
                {
                    Debug.Log("Goal tile is not passable.");
                    return null;
                }
            }

            HashSet<Vector3Int> closedSet = new HashSet<Vector3Int>(); // Processed tiles
            PriorityQueue<Vector3Int> openSet = new PriorityQueue<Vector3Int>(); // Set of tiles to be processed, sorted by priority
            Dictionary<Vector3Int, Vector3Int> cameFrom = new Dictionary<Vector3Int, Vector3Int>(); // Source of came from tile
            Dictionary<Vector3Int, float> gScore = new Dictionary<Vector3Int, float>(); // Cost from the start tile to each tile
            Dictionary<Vector3Int, float> fScore = new Dictionary<Vector3Int, float>(); // Estimated total cost for each tile

            openSet.Enqueue(start, 0);
            gScore[start] = 0;
            fScore[start] = HeuristicCostEstimateIgnoreY(start, goal);

            while (openSet.Count > 0)
            {
                Vector3Int current = openSet.Dequeue();

                // The goal is matched on x and z only, so a goal whose y differs from the stored
                // tile's y still ends the search.
                if (IsDestinationIgnoreY(current, goal))
                {
                    return ReconstructPath(cameFrom, current);
                }

                closedSet.Add(current);

                foreach (Vector3Int neighbor in GetNeighborsIgnoreY(current))
                {
                    if (closedSet.Contains(neighbor) || !TileExists(neighbor)) continue; // If the tile is already processed or does not exist, skip it

                    HexTile tile = FindTileAtCoordinatesIgnoreY(neighbor.x, neighbor.z);
                    if (tile == null || tile.isNotPassable) continue; // If the tile is not passable, skip it

                    // Skip if the event is not completed unless it is the goal tile
                    if (tile.eventObject != null && !tile.isEventCompleted && !IsDestinationIgnoreY(neighbor, goal))
                    {
                        continue;
                    }

                    // Step cost is the straight-line distance on x and z. A neighbour differing in
                    // one axis costs 1, and one differing in both costs about 1.414.
                    float tentativeGScore = gScore[current] + DistanceIgnoreY(current, neighbor); // Calculate the tentative gScore

                    if (!openSet.Contains(neighbor))
                    {
                        // The priority given here is only a placeholder. UpdatePriority below
                        // replaces it with the f score in the same pass, and it needs the element
                        // to be queued already.
                        openSet.Enqueue(neighbor, tentativeGScore);
                    }
                    else if (tentativeGScore >= gScore[neighbor])
                    {
                        continue;
                    }

                    cameFrom[neighbor] = current;
                    gScore[neighbor] = tentativeGScore;
                    fScore[neighbor] = gScore[neighbor] + HeuristicCostEstimateIgnoreY(neighbor, goal);
                    openSet.UpdatePriority(neighbor, fScore[neighbor]);
                }
            }

            Debug.LogWarning("No valid path found due to height differences.");
            return null; // Return null if no path is found
        }

        // Check if a tile is adjacent to another tile, ignoring the Y coordinate
        private bool IsAdjacentIgnoreY(Vector3Int a, Vector3Int b)
        {
            foreach (var neighbor in GetNeighborsIgnoreY(a))
            {
                if (neighbor == b)
                {
                    return true;
                }
            }
            return false;
        }

        // Check if a tile is the destination, ignoring the Y coordinate
        private bool IsDestinationIgnoreY(Vector3Int current, Vector3Int goal)
        {
            return current.x == goal.x && current.z == goal.z;
        }

        // Reconstruct the path from the goal to the start
        private List<Vector3Int> ReconstructPath(Dictionary<Vector3Int, Vector3Int> cameFrom, Vector3Int current)
        {
            // The start has no cameFrom entry, so the walk back stops there. The result runs from
            // start to goal inclusive.
            List<Vector3Int> totalPath = new List<Vector3Int> { current };
            while (cameFrom.ContainsKey(current))
            {
                current = cameFrom[current];
                totalPath.Add(current);
            }
            totalPath.Reverse(); // Reverse the path to start from the beginning
            return totalPath;
        }

        // Heuristic cost estimate function (straight-line distance)
        private float HeuristicCostEstimateIgnoreY(Vector3Int a, Vector3Int b)
        {
            // Each step costs its own straight-line length, so this never overestimates.
            return DistanceIgnoreY(a, b); // Base cost equals to straight-line distance
        }

        // Calculate the distance between two tiles, ignoring the Y coordinate
        private float DistanceIgnoreY(Vector3Int a, Vector3Int b)
        {
            return Vector3Int.Distance(new Vector3Int(a.x, 0, a.z), new Vector3Int(b.x, 0, b.z));
        }

        // Get neighbors of a tile for hexagonal grid (flat-topped hexes)
        private List<Vector3Int> GetNeighborsIgnoreY(Vector3Int tile)
        {
            List<Vector3Int> neighbors;

            // For negative odd columns, x % 2 is -1 in C#, which still selects the odd-column
            // branch.
            if (tile.x % 2 == 0)
            {
                // For even-numbered columns
                neighbors = new List<Vector3Int>
                {
                    new Vector3Int(tile.x, tile.y, tile.z + 1), // up
                    new Vector3Int(tile.x + 1, tile.y, tile.z), // upper-right
                    new Vector3Int(tile.x + 1, tile.y, tile.z - 1), // lower-right
                    new Vector3Int(tile.x, tile.y, tile.z - 1), // down
                    new Vector3Int(tile.x - 1, tile.y, tile.z - 1), // lower-left
                    new Vector3Int(tile.x - 1, tile.y, tile.z), // upper-left
                };
            }
            else
            {
                // For odd-numbered columns
                neighbors = new List<Vector3Int>
                {
                    new Vector3Int(tile.x, tile.y, tile.z + 1), // up
                    new Vector3Int(tile.x + 1, tile.y, tile.z + 1), // upper-right
                    new Vector3Int(tile.x + 1, tile.y, tile.z), // lower-right
                    new Vector3Int(tile.x, tile.y, tile.z - 1), // down
                    new Vector3Int(tile.x - 1, tile.y, tile.z), // lower-left
                    new Vector3Int(tile.x - 1, tile.y, tile.z + 1), // upper-left
                };
            }

            // Ignore the Y coordinate when returning neighbors
            for (int i = 0; i < neighbors.Count; i++)
            {
                // Every neighbour carries the source tile's y. Tile lookups must therefore match
                // on x and z only, and full-vector comparisons only succeed at equal y.
                neighbors[i] = new Vector3Int(neighbors[i].x, tile.y, neighbors[i].z);
            }

            return neighbors;
        }

        // Check if a tile exists at the given coordinates
        private bool TileExists(Vector3Int tileCoordinates)
        {
            // This scans every HexTile in the scene on each call, and it runs once per neighbour
            // during the search.
            foreach (HexTile tile in FindObjectsOfType<HexTile>())
            {
                if (tile.TileCoordinates.x == tileCoordinates.x && tile.TileCoordinates.z == tileCoordinates.z)
                {
                    return true;
                }
            }
            return false;
        }

        // Find a tile at the specified coordinates, ignoring the Y coordinate
        private HexTile FindTileAtCoordinatesIgnoreY(int x, int z)
        {
            // This is a full scene scan per call, and callers use it every frame. If two tiles
            // share x and z, the first one returned wins.
            foreach (HexTile tile in FindObjectsOfType<HexTile>())
            {
                if (tile.TileCoordinates.x == x && tile.TileCoordinates.z == z)
                {
                    return tile;
                }
            }
            return null; // Return null if no tile is found at the specified coordinates
        }

        // Detect steps in the path
        private void DetectSteps(List<Vector3Int> path)
        {
            // Index 1 onward compares each tile with its predecessor. This only logs and changes
            // no state.
            for (int i = 1; i < path.Count; i++)
            {
                HexTile previousTile = FindTileAtCoordinatesIgnoreY(path[i - 1].x, path[i - 1].z);
                HexTile currentTile = FindTileAtCoordinatesIgnoreY(path[i].x, path[i].z);

                if (previousTile != null && currentTile != null)
                {
                    if (previousTile.TileCoordinates.y != currentTile.TileCoordinates.y)
                    {
                        Debug.Log($"Step found: {previousTile.TileCoordinates} to {currentTile.TileCoordinates}");
                    }
                }
            }
        }

        // Detect if the player is on a step during movement
        private void DetectStepDuringMove(HexTile targetTile)
        {
            HexTile currentTile = FindTileAtCoordinatesIgnoreY(CurrentTileCoordinates.x, CurrentTileCoordinates.z);
            if (currentTile != null && targetTile != null && currentTile.TileCoordinates.y != targetTile.TileCoordinates.y)
            {
                if (!isOnStep)
                {
                    isOnStep = true;
                    Debug.Log($"Step reached: {currentTile.TileCoordinates} to {targetTile.TileCoordinates}");
                }
            }
            else
            {
                if (isOnStep)
                {
                    isOnStep = false;
                    Debug.Log($"Step passed: {targetTile.TileCoordinates}");
                }
            }
        }

        private IEnumerator WaitAndJumpToTile(HexTile startTile, HexTile targetTile)
        {
            isWaiting = true;
            // The pause is twice the arrival wait, so 0.2 gives 0.4 s. From here until JumpToTile's
            // pause after landing ends, isWaiting blocks both Update and MoveToTile.
            yield return new WaitForSeconds(tileArrivalWaitTime * 2f); // Wait for 2 times tileArrivalWaitTime seconds before jumping
            StartCoroutine(JumpToTile(startTile, targetTile));
        }

        private IEnumerator JumpToTile(HexTile startTile, HexTile targetTile)
        {
            float distance = Vector3.Distance(startTile.transform.position, targetTile.transform.position);
            // Duration comes from the world distance between tile origins. For example, 2.5 units
            // at speed 5 takes 0.5 s. Tiles at the same position give 0, which skips the loop and
            // snaps to the end.
            float jumpDuration = distance / moveSpeed;
            Vector3 start = startTile.transform.position;
            Vector3 end = targetTile.transform.position;

            float elapsedTime = 0f;
            while (elapsedTime < jumpDuration)
            {
                float t = elapsedTime / jumpDuration;
                // The sine arc is 0 at both ends and peaks at jumpHeight when t is 0.5.
                float height = Mathf.Sin(Mathf.PI * t) * jumpHeight;
                transform.position = Vector3.Lerp(start, end, t) + Vector3.up * height;
                // Time advances after the position is set, so the last frame in the loop is at t
                // below 1. The snap after the loop puts the object on the end.
                elapsedTime += Time.deltaTime;

                // Add speed adjustment during the jump
                if (useAccelerationMovement)
                {
                    if (elapsedTime < accelerationTime)
                    {
                        currentSpeed = Mathf.Lerp(0, moveSpeed, elapsedTime / accelerationTime);
                    }
                    else if (elapsedTime > jumpDuration - decelerationTime)
                    {
                        currentSpeed = Mathf.Lerp(moveSpeed, 0, (elapsedTime - (jumpDuration - decelerationTime)) / decelerationTime);
                    }
                    else
                    {
                        currentSpeed = moveSpeed;
                    }

                    float moveStep = currentSpeed * Time.deltaTime;
                    // In accelerated mode, this step is applied on top of the arc position just
                    // set, pulling further toward the end.
                    transform.position = Vector3.MoveTowards(transform.position, end, moveStep);
                }

                yield return null;
            }

            // The end is the tile's transform position, without the half-mesh lift used while
            // walking. The next walker call adds that lift.
            transform.position = end;
            isMoving = false;
            currentTile = targetTile; // Update the current tile reference

            Debug.Log($"Jump finished to {targetTile.TileCoordinates}");

            // Wait for the specified time before continuing onward
            yield return new WaitForSeconds(tileArrivalWaitTime);
            isWaiting = false;

            // Proceed to the next step if still moving
            if (pathQueue.Count > 0)
            {
                isMoving = true;
                if (useAccelerationMovement)
                {
                    AcceleratedMoveTowardsTarget();
                }
                else
                {
                    MoveTowardsTarget();
                }
            }
            else
            {
                // The arrived state is reached here only when the jump consumed the last queued
                // tile.
                playerState = PlayerState.Arrived;
                Debug.Log($"Player State: {playerState}");
                pathVisualizer.ClearPath();
                pathList.Clear(); // Clear overall path for coordinate output
            }
        }
    }
}
