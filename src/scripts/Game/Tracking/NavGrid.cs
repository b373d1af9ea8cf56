/*
 * Holds one NavNode per grid cell, links each node to its eight neighbours, and runs cost floods
 * over those links. A caller resets state with Reset, Wipe or Clear, queues start nodes with a
 * Seed method, then runs a Flood or FloodToGoal variant. The flood spreads TotalCost and Previous
 * outward, so following Previous from a reached node leads back to a seed. All floods share the
 * _openNodes queue and record the area they touched in _floodedRegion, which Reset and ReverseSeed
 * use to limit their work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vectrics;
using Vectrics.Utils;

namespace Horde.Game
{
	public class NavGrid : Grid<NavNode>
	{

		/// <summary>
		/// Order matters here: every cell must be charted with a node before GenerateLinks runs,
		/// because CreateLink looks up neighbour nodes by position.
		/// </summary>
		public NavGrid(Rectangle2D region, float spacing) : base(region, spacing)
		{
			foreach (var c in CellsCenters) {
				var node = new NavNode(c);
				Chart(c, node);
			}

			// The kernel starts as unit directions and is scaled to one cell of world offset, so
			// for spacing 2 the Right entry becomes (2, 0). This has to happen before
			// GenerateLinks uses it.
			for (int i = 0; i < LinkKernel.Length; ++i) {
				LinkKernel[i] *= spacing;
			}

			GenerateLinks();

			_openNodes = new Queue<NavNode>();
			
		}

		#region Core Stuff
		
		/// <summary>
		/// Chooses which side's link cost Flood(LinkRequirement) reads for a step from a node to
		/// its neighbour.
		/// </summary>
		public enum LinkRequirement
		{
			Normal,
			Reverse,
			Bidirectional
		}

		/// <summary>
		/// Scratch list returned by SampleBody; each call clears and refills it, so a previously
		/// returned list changes under the caller.
		/// </summary>
		private List<NavNode> _sampledNodes = new List<NavNode>();
		/// <summary>
		/// Bounds of the last flood, or null when none is recorded since the last reset; Reset and
		/// ReverseSeed do nothing while it is null.
		/// </summary>
		private Rectangle2D? _floodedRegion;
		/// <summary>
		/// FIFO queue of nodes waiting to be expanded; seeds go in here and the floods drain it.
		/// </summary>
		private Queue<NavNode> _openNodes;
		
		/// <summary>
		/// Indices 0–3 are the orthogonal steps and 4–7 the diagonals, where diagonal 4+i lies
		/// between orthogonals i and (i+1)%4, e.g. 4 = Up+Right between 0 = Up and 1 = Right.
		/// ValidateShortcuts depends on this order, and node.Links uses the same indices.
		/// </summary>
		private Vector2D[] LinkKernel = {
			Vector2D.Up,
			Vector2D.Right,
			Vector2D.Down,
			Vector2D.Left,
			Vector2D.Up + Vector2D.Right,
			Vector2D.Right + Vector2D.Down,
			Vector2D.Down + Vector2D.Left,
			Vector2D.Left + Vector2D.Up
		};
		
		public Rectangle2D? FloodedRegion => _floodedRegion;
		
		/// <summary>
		/// Share of the grid's area covered by the last flood, or -1 when there is none or the grid
		/// has zero area; Reset switches to a full reset at 0.5.
		/// </summary>
		public float FloodRatio => 
			_floodedRegion != null && Region.Area > 0f ? 
				_floodedRegion.Value.Area / Region.Area : 
				-1f;

		
		public IEnumerable<NavNode> OpenNodes => _openNodes;

		public int CellID(Vector2D pos)
		{
			return CellIndexClamped(pos);
		}

		/// <summary>
		/// Link j of every node points one kernel step j away, so link indices match kernel indices
		/// for all nodes.
		/// </summary>
		private void GenerateLinks()
		{
			var count = RawData.Count;
			var linkCount = LinkKernel.Length;
			for (int i = 0; i < count; ++i) {
				var node = RawData[i];
				var nodePos = node.Center;
				for (int j = 0; j < linkCount; ++j) {
					var linkOffset = LinkKernel[j];
					var linkPos = new Vector2D(nodePos.X + linkOffset.X, nodePos.Y + linkOffset.Y);
					node.Links[j] = CreateLink(nodePos, linkPos);
				}
			}
		}

		/// <summary>
		/// Recomputes each diagonal link from the two orthogonal links beside it. A diagonal stays
		/// at -1 (blocked) unless both orthogonal links are enabled and both orthogonal neighbours
		/// have an enabled link (GetEnabledLink not -1) to the diagonal's target. When allowed, its
		/// cost is the largest of its base cost and those four link costs.
		/// </summary>
		public void ValidateShortcuts()
		{
			foreach (var node in RawData) {
				for (int i = 0; i < 4; i++) {
					var shortcut = node.Links[4 + i];
					shortcut.Cost = -1f;
					var lh = node.Links[i];
					var rh = node.Links[(i+1)%4];
					if (!lh.Enabled || !rh.Enabled)
						continue;
					var lhIndex = lh.Target.GetEnabledLink(shortcut.Target);
					if (lhIndex == -1)
						continue;
					var rhIndex = rh.Target.GetEnabledLink(shortcut.Target);
					if (rhIndex == -1)
						continue;
					// Example: base diagonal cost about 1.414, orthogonal links 1, but one
					// neighbour's link to the corner costs 3, so the diagonal costs 3 and cannot
					// undercut the two-step route.
					shortcut.Cost = CgMath.Max(
						GetBaseCost(node, shortcut.Target),
						lh.Cost, rh.Cost,
						lh.Target.Links[lhIndex].Cost,
						rh.Target.Links[rhIndex].Cost
					);
				}
			}
		}

		/// <summary>
		/// A target position outside the grid gives a null node, so border nodes get links with a
		/// null target and cost -1, which every flood skips.
		/// </summary>
		protected Transition CreateLink(Vector2D source, Vector2D target)
		{
			var sourceNode = Sample(source);
			var targetNode = SampleOrDefault(target);
			var enabled = targetNode != null;
			var baseCost = enabled ? GetBaseCost(sourceNode, targetNode) : -1f;
			return new Transition(targetNode, baseCost);
		}

		/// <summary>
		/// Distance in cells: for spacing 2, centres (0,0) and (2,2) are about 2.83 apart, giving a
		/// cost of about 1.414.
		/// </summary>
		public float GetBaseCost(NavNode from, NavNode to)
		{
			var a = from.Center;
			var b = to.Center;
			var dx = a.X - b.X;
			var dy = a.Y - b.Y;
			var dist = (float)Math.Sqrt(dx*dx + dy*dy);
			return dist / Spacing;
		}

		/// <summary>
		/// Searches outward in growing rectangles centred on the position, which is first snapped
		/// into the grid region. Each round checks the nodes on the rectangle's perimeter, then
		/// expands it by one spacing, until it contains the whole region. Returns null when no node
		/// passes the filter.
		/// </summary>
		public NavNode SampleNearest(Vector2D pos, Func<NavNode, bool> filter)
		{
			NavNode closest = null;
			pos = Region.Snapped(pos);
			var closestDistance = float.MaxValue;
			var sample = new Rectangle2D(pos, Vector2D.Zero);

			while (!sample.Contains(Region)) {
				// Once a match exists and half the rectangle's shorter side exceeds its distance,
				// nodes on later, larger rings cannot be closer, so the search stops early.
				if (closest != null && 0.5 * Math.Min(sample.Height, sample.Width) > closestDistance) {
					break;
				}
				foreach (var node in SamplePerimeter(sample)) {
					if (!filter(node))
						continue;
					var dist = node.Center.Distance(pos);
					if (!(dist < closestDistance)) 
						continue;
					closest = node;
					closestDistance = dist;
				}
				sample.Expand(Spacing);
			}
			return closest;
		}
		
		#endregion
		#region Pathing

		/// <summary>
		/// Resets both seed reachability masks to defaultFlags (-1 sets every bit) and zeroes
		/// DynamicCost and Temp on all eight links. It leaves link Cost, TotalCost and Previous
		/// untouched.
		/// </summary>
		public void Wipe(short defaultFlags = -1)
		{
			var numCells = RawData.Count;
			for (int i = 0; i < numCells; ++i) {
				var node = RawData[i];
				node.ReachableSeeds = defaultFlags;
				node.ReachedBySeeds = defaultFlags;
				for (int j = 0; j < 8; ++j) {
					{
						node.Links[j].DynamicCost = 0f;
						node.Links[j].Temp = 0f;
					}  
				}
			}
		}

		/// <summary>
		/// Like Wipe with all mask bits set, but also restores each link's Cost to its base cost,
		/// or -1 when it has no target. This undoes any blocking and ValidateShortcuts results.
		/// </summary>
		public void Clear()
		{
			foreach (var node in RawData) {
				node.ReachableSeeds = -1;
				node.ReachedBySeeds = -1;
				for (int i = 0; i < 8; ++i) {
					var link = node.Links[i];
					link.DynamicCost = 0f;
					link.Temp = 0f;
					if (link.Target != null) {
						link.Cost = GetBaseCost(node, link.Target);
					} else {
						link.Cost = -1f;
					}
					
					node.Links[i] = link;
				}
			}
		}

		/// <summary>
		/// When the last flood covered less than half the grid, only that area is reset; otherwise
		/// a linear pass over every node is used.
		/// </summary>
		public void Reset()
		{
			if (_floodedRegion == null)
				return;
			if (FloodRatio < 0.5f)
				ResetFloodedRegion();
			else {
				ResetAll();
			}
		}

		/// <summary>
		/// Queued nodes are reset and dropped first, so nodes seeded since the last flood are
		/// cleared even if they lie outside the recorded region.
		/// </summary>
		private void ResetFloodedRegion()
		{
			foreach (var node in _openNodes) {
				node.Previous = null;
				node.TotalCost = float.MaxValue;
				node.Open = false;
			}
			_openNodes.Clear();

			if (_floodedRegion == null) {
				Profiler.Pop();
				return;
			}
			var region = SampleRegion(_floodedRegion.Value);
			var count = region.Count;
			
			for (int i = 0; i < count; ++i) {
				var node = region[i];
				node.Previous = null;
				node.TotalCost = float.MaxValue;
				node.Open = false;
			}
			_floodedRegion = null;
		}

		/// <summary>
		/// Returns every node to the unreached state: no Previous, TotalCost at float.MaxValue, and
		/// not open.
		/// </summary>
		private void ResetAll()
		{
			Profiler.Push("Reset.All");
			var region = RawData;
			var count = region.Count;
			for (int i = 0; i < count; ++i) {
				var node = region[i];
				node.Previous = null;
				node.TotalCost = float.MaxValue;
				node.Open = false;
			}
			_floodedRegion = null;
			_openNodes.Clear();
			Profiler.Pop();
		}

		/// <summary>
		/// Selects the nodes inside the body's bounding box whose cell, with radius CellRadius,
		/// overlaps the body. The result is the shared _sampledNodes list.
		/// </summary>
		public IList<NavNode> SampleBody(ISoftCircle body)
		{
			_sampledNodes.Clear();
			var search = SampleRegion(body.CalculateAABB(0f));
			var n = search.Count;
			for (int i = 0; i < n; ++i) {
				var node = search[i];
				if (body.Overlaps(node.Center, CellRadius)) {
					_sampledNodes.Add(node);
				}
			}
			return _sampledNodes;
		}

		/// <summary>
		/// Returns a lazy query, so the region lookup and overlap test run again each time the
		/// result is enumerated.
		/// </summary>
		public IEnumerable<NavNode> SampleBarricade(Barricade barr)
		{
			return SampleRegion(barr.CalculateAABB(0f)).Where(n => barr.Overlaps(n.Center, CellRadius));
		}
		
		/// <summary>
		/// At 0 the overlap radius equals CellRadius, as in the other overload. Raising the factor
		/// subtracts that fraction of the barricade's outer-minus-inner width, so fewer cells count
		/// as covered.
		/// </summary>
		public IEnumerable<NavNode> SampleBarricade(Barricade barr, float shrinkOuterToInnerRadius)
		{
			var influence = CellRadius - CgMath.Saturate(shrinkOuterToInnerRadius) * (barr.OuterRadius - barr.InnerRadius);
			return SampleRegion(barr.CalculateAABB(0f)).Where(n => barr.Overlaps(n.Center, influence));
		}
		
		/// <summary>
		/// Uses the barricade's influence box and NavigationInfluenceRadius instead of its body,
		/// giving the wider set of cells it affects.
		/// </summary>
		public IEnumerable<NavNode> SampleBarricadeInfluence(Barricade barr)
		{
			return SampleRegion(barr.CalculateInfluenceAABB(0f)).Where(n => barr.InfluenceOverlaps(n.Center, barr.NavigationInfluenceRadius));
		}
		
		#region Seeding

		/// <summary>
		/// Seeds the closest node whose ReachedBySeeds shares a bit with seedMask; the default -1
		/// accepts any node with at least one bit set. Nothing is seeded when no node qualifies.
		/// </summary>
		public void SeedNearest(Vector2D seedPos, int seedMask = -1)
		{
			var nearest = SampleNearest(seedPos, node => (node.ReachedBySeeds & seedMask) != 0);
			if (nearest != null) {
				nearest.TotalCost = 0f;
				nearest.Open = true;
				_openNodes.Enqueue(nearest);
			}
		}

		/// <summary>
		/// Seeds the node at the position with a starting cost, e.g. a head start or penalty;
		/// Previous is left as it is, so run Reset first.
		/// </summary>
		public void Seed(Vector2D seedPos, float cost)
		{
			var node = Sample(seedPos);
			node.TotalCost = cost;
			node.Open = true;
			_openNodes.Enqueue(node);
		}

		public void Seed(Vector2D seedPos)
		{
			var node = Sample(seedPos);
			node.TotalCost = 0f;
			node.Open = true;
			_openNodes.Enqueue(node);
		}
		
		/// <summary>
		/// Every node in the rectangle becomes a zero-cost seed.
		/// </summary>
		public void Seed(Rectangle2D seedZone)
		{
			foreach (var node in SampleRegion(seedZone)) {
				node.TotalCost = 0f;
				node.Open = true;
				_openNodes.Enqueue(node);
			}
		}

	    /// <summary>
	    /// Seeds every node overlapping the body with costFunc, then pre-expands their neighbours
	    /// in a second pass. This ordering lets the second pass see which neighbours are already
	    /// open seeds.
	    /// </summary>
	    public void Seed(ISoftCircle body, Func<NavNode, float> costFunc)
	    {
	        var sample = SampleBody(body);
	        var csize = sample.Count;
	        for (int i = 0; i < csize; ++i) {
	            var node = sample[i];
	            node.TotalCost = costFunc(node);
	            node.Open = true;
	            _openNodes.Enqueue(node);
	        }
	        
	        // Each neighbour gets costFunc(neighbour) plus the link's DynamicCost, with the seed
	        // as Previous, unless it is already open with a cost no higher than
	        // costFunc(neighbour). Only a null target is skipped here; link Cost is not consulted.
	        for (int i = 0; i < csize; ++i) {
	            var node = sample[i];
	            foreach (var link in node.Links) {
	                var neighbor = link.Target;
	                if (neighbor == null)
	                    continue;
	                var neighborCost = costFunc(neighbor);
	                if (neighbor.Open && neighbor.TotalCost <= neighborCost)
	                    continue;
	                neighbor.Previous = node;
	                neighbor.TotalCost = neighborCost + link.DynamicCost;
	                neighbor.Open = true;
	                _openNodes.Enqueue(neighbor);
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Same two-pass seeding as the body overload, using the cells covered by the barricade.
	    /// </summary>
	    public void Seed(Barricade barr, Func<NavNode, float> costFunc)
	    {
	        var search = SampleBarricade(barr);
	        foreach (var node in search) {
	            node.TotalCost = costFunc(node);
	            node.Open = true;
	            _openNodes.Enqueue(node);
	        }

	        // search is the lazy query from SampleBarricade, so this second loop reruns the region
	        // lookup and overlap test.
	        foreach (var node in search) {
	            foreach (var link in node.Links) {
	                var neighbor = link.Target;
	                if (neighbor == null)
	                    continue;
	                var neighborCost = costFunc(neighbor);
	                if (neighbor.Open && neighbor.TotalCost <= neighborCost)
	                    continue;
	                neighbor.Previous = node;
	                neighbor.TotalCost = neighborCost + link.DynamicCost;
	                neighbor.Open = true;
	                _openNodes.Enqueue(neighbor);
	            }
	        }
	    }

	    /// <summary>
	    /// Turns the result of the last flood into seeds for a flood running back toward the
	    /// original seeds. Nodes one step from a seed become zero-cost seeds, the original seeds
	    /// become reachable again, and every other node is blocked.
	    /// </summary>
	    public void ReverseSeed()
	    {
		    if (_floodedRegion == null)
			    return;
		    
	        if (_floodedRegion.Value.Area < 0.5f * Region.Area) {
		        ReverseSeedFloodedRegion();
	        } else  {
		        ReverseSeedAll();
	        }
	    }

	    /// <summary>
	    /// Same work as ReverseSeedAll, limited to the recorded flood region.
	    /// </summary>
	    private void ReverseSeedFloodedRegion()
	    {
		    foreach (var node in _openNodes) {
			    node.Open = false;
		    }
		    _openNodes.Clear();

		    if (_floodedRegion == null)
			    return;
		    
		    // A node whose Previous has no Previous was reached directly from a seed (seeds keep
		    // Previous null), so it becomes one of the new seeds.
		    foreach (var node in SampleRegion(_floodedRegion.Value)) {
			    var prevNode = node.Previous;
			    if (prevNode != null && prevNode.Previous == null) {
				    node.Open = true;
				    _openNodes.Enqueue(node);
			    }
		    }
		    // Nodes reached by the flood, and nodes never reached, get -1. Because the floods keep
		    // the lower cost, a -1 node refuses every candidate total of zero or more. Only the
		    // old seeds (finite cost, no Previous) return to float.MaxValue and can be reached
		    // again.
		    foreach (var node in SampleRegion(_floodedRegion.Value)) {
			    node.TotalCost = (node.Previous != null || !(node.TotalCost < float.MaxValue)) ? -1f : float.MaxValue;
			    node.Open = false;
			    node.Previous = null;
		    }
		    // The new seeds had Previous set, so the pass above gave them -1; they are restored to
		    // 0 here.
		    foreach (var node in _openNodes) {
			    node.TotalCost = 0f;
		    }
	    }
	    
	    /// <summary>
	    /// Three passes over the whole grid: pick the nodes one step from a seed, rewrite every
	    /// node's cost and clear its links back, then set the picked nodes to zero cost.
	    /// </summary>
	    private void ReverseSeedAll()
	    {
		    foreach (var node in _openNodes) {
			    node.Open = false;
		    }
		    _openNodes.Clear();

		    var region = RawData;
		    {   // Prep pass
			    var n = region.Count;
			    for (int i = 0; i < n; ++i) {
				    var node = region[i];
				    var prevNode = node.Previous;
				    if (prevNode != null && prevNode.Previous == null) {
					    node.Open = true;
					    _openNodes.Enqueue(node);
				    }
			    }
		    }
		    {   // Clean-up pass
			    var n = region.Count;
			    for (int i = 0; i < n; ++i) {
				    var node = region[i];
				    node.TotalCost = (node.Previous != null || !(node.TotalCost < float.MaxValue)) ? -1f : float.MaxValue;
				    node.Open = false;
				    node.Previous = null;
			    }
		    }
		    {   // Seeding pass
			    foreach (var node in _openNodes) {
				    node.TotalCost = 0f;
			    }
		    }
	    }
	    
		#endregion
		#region Floods

	    /// <summary>
	    /// Label-correcting flood over the whole grid. Nodes leave the FIFO queue and push a lower
	    /// or equal TotalCost to each neighbour through links with non-negative Cost. A neighbour
	    /// already dequeued is queued again when its cost improves, so the result settles at the
	    /// lowest totals. Returns the largest TotalCost dequeued, or 0 when nothing was seeded.
	    /// </summary>
	    public float Flood()
	    {
		    var maxCost = 0f;
		    if (_openNodes.Count == 0)
			    return maxCost;
		    
		    Profiler.Push("Flood");
            var linkCount = LinkKernel.Length;
        	var iterations = 0;
            // At most one million dequeues are allowed; past that the loop stops with nodes still
            // in the queue.
            while (_openNodes.Count > 0 && iterations++ < 1000000) {
                var current = _openNodes.Dequeue();
                current.Open = false;
                maxCost = Math.Max(maxCost, current.TotalCost);
                for (int i = 0; i < linkCount; ++i) {
                    var linkCost = current.Links[i].Cost;
                    if (linkCost < 0f)
                        continue;
                    var neighbor = current.Links[i].Target;
                    var totalCost = current.TotalCost + linkCost + current.Links[i].DynamicCost;
                    // Equal totals are not skipped, so a tie overwrites Previous with the later
                    // route.
                    if (neighbor.TotalCost < totalCost)
                        continue;
                    neighbor.TotalCost = totalCost;
                    neighbor.Previous = current;
                    // A node already waiting in the queue only has its cost lowered; it is not
                    // queued twice.
                    if (neighbor.Open)
                        continue;
                    neighbor.Open = true;
                    _openNodes.Enqueue(neighbor);
                }
            }

            // This variant marks the whole grid as flooded, so the next Reset clears every node.
            _floodedRegion = Region;
            Profiler.Pop();
            return maxCost;
		}

        /// <summary>
        /// Same flood, but the step cost depends on the rule: Normal reads the link from current to
        /// neighbour, and Reverse reads the neighbour's link back to current. Reverse therefore
        /// measures costs as if travelling toward the seeds.
        /// </summary>
        public float Flood(LinkRequirement rules)
        {
            var maxCost = 0f;
            if (_openNodes.Count == 0)
                return maxCost;
		    
            Profiler.Push("Flood");
            var linkCount = LinkKernel.Length;
            var iterations = 0;
            while (_openNodes.Count > 0 && iterations++ < 1000000) {
                var current = _openNodes.Dequeue();
                current.Open = false;
                maxCost = Math.Max(maxCost, current.TotalCost);
                for (int i = 0; i < linkCount; ++i) {
	                var neighbor = current.Links[i].Target;
	                if (neighbor == null)
		                continue;
	                float linkCost = -1f;
	                if (rules == LinkRequirement.Normal) {
		                linkCost = current.Links[i].Cost;
	                } else if (rules == LinkRequirement.Reverse) {
		                linkCost = neighbor.Links[NavNode.ReverseLinkIndices[i]].Cost;
	                } else {
		                // Taking the minimum means a negative (blocked) cost on either side blocks
		                // the step; otherwise the cheaper direction is used.
		                linkCost = Math.Min(current.Links[i].Cost, neighbor.Links[NavNode.ReverseLinkIndices[i]].Cost);
	                }
	                if (linkCost < 0f)
		                continue;
	 
                    var totalCost = current.TotalCost + linkCost + current.Links[i].DynamicCost;
                    if (neighbor.TotalCost < totalCost)
                        continue;
                    neighbor.TotalCost = totalCost;
                    neighbor.Previous = current;
                    if (neighbor.Open)
                        continue;
                    neighbor.Open = true;
                    _openNodes.Enqueue(neighbor);
                }
            }

            _floodedRegion = Region;
            Profiler.Pop();
            return maxCost;
		}

        /// <summary>
        /// Flood that drops any candidate total above maxTotalCost and multiplies each link's
        /// DynamicCost by dynCostScale, where 0 ignores it. It grows a bounding box around every
        /// dequeued node so that later resets stay local.
        /// </summary>
        public float Flood(float maxTotalCost, float dynCostScale)
        {
	        var maxCost = 0f;
	        if (_openNodes.Count == 0)
		        return maxCost;
	        
	        // The box continues from the previous flood region, or starts as a point at the first
	        // queued node.
	        var flooded = _floodedRegion ?? 
                new Rectangle2D(_openNodes.Peek().Center, Vector2D.Zero);
            var tl = flooded.TopLeft;
		    var br = flooded.BottomRight;
		    var linkCount = LinkKernel.Length;
        	var iterations = 0;
		    var l = tl.X;
		    var t = tl.Y;
		    var r = br.X;
		    var b = br.Y;
            while (_openNodes.Count > 0 && iterations++ < 1000000) {
                var current = _openNodes.Dequeue();
                current.Open = false;

	            var cx = current.Center.X;
	            var cy = current.Center.Y;
	            l = cx < l ? cx : l;
	            r = cx > r ? cx : r;
	            t = cy < t ? cy : t;
	            b = cy > b ? cy : b;
	            
	            maxCost = maxCost > current.TotalCost ? maxCost : current.TotalCost;
                for (int i = 0; i < linkCount; ++i) {
                    var linkCost = current.Links[i].Cost;
                    if (linkCost < 0f)
                        continue;
                    var neighbor = current.Links[i].Target;
                    // Example: current total 2, orthogonal link 1 and DynamicCost 4 with scale 0.5
                    // give 2 + 1 + 2 = 5. With maxTotalCost 4 that step is rejected.
                    var totalCost = current.TotalCost + linkCost + dynCostScale * current.Links[i].DynamicCost;
                    if (neighbor.TotalCost < totalCost || totalCost > maxTotalCost)
                        continue;
                    neighbor.TotalCost = totalCost;
                    neighbor.Previous = current;
                    if (neighbor.Open)
                        continue;
                    neighbor.Open = true;
                    _openNodes.Enqueue(neighbor);
                }
            }

		    // l, t, r and b now hold the extremes of the old box and every dequeued centre. They
		    // are written back into the corners, added to the region and snapped to the cell grid
		    // to record the flooded area.
		    tl.X = l;
		    tl.Y = t;

		    br.X = r;
		    br.Y = b;

		    flooded += tl;
		    flooded += br;

		    flooded.ExpandToGrid(Spacing);
		    
		    _floodedRegion = flooded;
            return maxCost;
		}

        /// <summary>
        /// Like the capped flood, except nodes whose centre lies outside bounds are never updated
        /// or queued, and dynamic costs are unscaled.
        /// </summary>
        public float Flood(float maxTotalCost, Rectangle2D bounds)
        {
		    var maxCost = 0f;
		    if (_openNodes.Count == 0)
			    return maxCost;
		    
            Profiler.Push("Flood(max)");
            var flooded = _floodedRegion ?? 
                          new Rectangle2D(_openNodes.Peek().Center, Vector2D.Zero);
		    var tl = flooded.TopLeft;
		    var br = flooded.BottomRight;
            var linkCount = LinkKernel.Length;
        	var iterations = 0;
            while (_openNodes.Count > 0 && iterations++ < 1000000) {
                var current = _openNodes.Dequeue();
                current.Open = false;
                
                tl.X = Math.Min(current.Center.X, tl.X);
                br.X = Math.Max(current.Center.X, br.X);
                tl.Y = Math.Min(current.Center.Y, tl.Y);
                br.Y = Math.Max(current.Center.Y, br.Y);
                
                maxCost = Math.Max(maxCost, current.TotalCost);
                for (int i = 0; i < linkCount; ++i) {
                    var linkCost = current.Links[i].Cost;
                    if (linkCost < 0f)
                        continue;
                    var neighbor = current.Links[i].Target;
                    var totalCost = current.TotalCost + linkCost + current.Links[i].DynamicCost;
                    if (neighbor.TotalCost < totalCost || totalCost > maxTotalCost)
                        continue;
                    if (!bounds.Contains(neighbor.Center))
                        continue;
                    neighbor.TotalCost = totalCost;
                    neighbor.Previous = current;
                    if (neighbor.Open)
                        continue;
                    neighbor.Open = true;
                    _openNodes.Enqueue(neighbor);
                }
            }

            flooded += tl;
            flooded += br;
            
            flooded.ExpandToGrid(Spacing);

            _floodedRegion = flooded;

            Profiler.Pop();
            return maxCost;
		}

		/// <summary>
		/// Floods toward one goal node and returns whether the goal received a cost within
		/// maxTotalCost. It keeps draining the queue after first reaching the goal, so a cheaper
		/// route found later still replaces it. Every candidate dearer than the best goal cost so
		/// far is dropped.
		/// </summary>
		public bool FloodToGoal(NavNode goal, float maxTotalCost)
		{
			if (_openNodes.Count == 0)
				return false;
			// A goal that is already a seed counts as reached without flooding.
			if (_openNodes.Contains(goal))
				return true;
			// Returns false without flooding when no queued node's ReachedBySeeds shares a bit
			// with the goal's ReachableSeeds.
			if (_openNodes.All(node => (node.ReachedBySeeds & goal.ReachableSeeds) == 0))
				return false;
			
            Profiler.Push("FloodToGoal");
            
		    var startPos = _openNodes.First().Center;
		    var flooded = _floodedRegion ?? new Rectangle2D(_openNodes.Peek().Center, Vector2D.Zero);
		    var tl = flooded.TopLeft;
		    var br = flooded.BottomRight;
		    var solutionCost = float.MaxValue;
		    
            var linkCount = LinkKernel.Length;
        	var iterations = 0;
            while (_openNodes.Count > 0 && iterations++ < 1000000) {
                var current = _openNodes.Dequeue();
                current.Open = false;
                
                tl.X = Math.Min(current.Center.X, tl.X);
                br.X = Math.Max(current.Center.X, br.X);
                tl.Y = Math.Min(current.Center.Y, tl.Y);
                br.Y = Math.Max(current.Center.Y, br.Y);
                
                for (int i = 0; i < linkCount; ++i) {
	                var linkCost = current.Links[i].Cost;
	                if (linkCost < 0f)
		                continue;
                    var neighbor = current.Links[i].Target;
                    var totalCost = current.TotalCost + linkCost + current.Links[i].DynamicCost;
                    // solutionCost starts at float.MaxValue, so this prune only applies after the
                    // goal has been reached once.
                    if (solutionCost < totalCost || neighbor.TotalCost < totalCost || totalCost > maxTotalCost)
	                    continue;
                    neighbor.TotalCost = totalCost;
                    neighbor.Previous = current;
	                if (neighbor == goal) {
		                solutionCost = totalCost;
	                }
                    if (neighbor.Open)
                        continue;
                    neighbor.Open = true;
                    _openNodes.Enqueue(neighbor);
                }
            }

            // Nodes still queued, which happens only when the iteration cap is hit, are added to
            // the box before the queue is emptied. This keeps them inside the area the next Reset
            // clears.
            foreach (var open in _openNodes) {
	            tl.X = Math.Min(open.Center.X, tl.X);
	            br.X = Math.Max(open.Center.X, br.X);
	            tl.Y = Math.Min(open.Center.Y, tl.Y);
	            br.Y = Math.Max(open.Center.Y, br.Y);
            }
            _openNodes.Clear();
	            
            flooded += tl;
            flooded += br;

            flooded.ExpandToGrid(Spacing);

            _floodedRegion = flooded;

            Profiler.Pop();
            return solutionCost < float.MaxValue;
        }

        /// <summary>
        /// Same goal flood, but a step is also rejected when its total plus heur exceeds
        /// maxTotalCost. heur is the straight-line distance from the neighbour to the goal plus its
        /// distance to hBase, which narrows the flood to cells near the line between them.
        /// </summary>
        public bool FloodToGoal(NavNode goal, Vector2D hBase, float maxTotalCost)
        {
	        if (_openNodes.Count == 0)
		        return false;
	        if (_openNodes.Contains(goal))
		        return true;
	        if (_openNodes.All(open => (open.ReachedBySeeds & goal.ReachableSeeds) == 0))
		        return false;
	        
            Profiler.Push("FloodToGoal");
            
            var goalPos = goal.Center;
            var flooded = _floodedRegion ?? new Rectangle2D(_openNodes.Peek().Center, Vector2D.Zero);
            var tl = flooded.TopLeft;
		    var br = flooded.BottomRight;
		    var solutionCost = float.MaxValue;
		    
		    var linkCount = LinkKernel.Length;
        	var iterations = 0;
            while (_openNodes.Count > 0 && iterations++ < 1000000) {
                var current = _openNodes.Dequeue();
                current.Open = false;
	            
                tl.X = Math.Min(current.Center.X, tl.X);
                br.X = Math.Max(current.Center.X, br.X);
                tl.Y = Math.Min(current.Center.Y, tl.Y);
                br.Y = Math.Max(current.Center.Y, br.Y);
                
                for (int i = 0; i < linkCount; ++i) {
	                var linkCost = current.Links[i].Cost;
	                if (linkCost < 0f)
		                continue;
                    var neighbor = current.Links[i].Target;
                    // These distances are in world units, while link costs are in cells.
                    var heur = neighbor.Center.Distance(goalPos) + neighbor.Center.Distance(hBase);
                    var totalCost = current.TotalCost + linkCost + current.Links[i].DynamicCost;
	                
                    if (solutionCost < totalCost || neighbor.TotalCost < totalCost || totalCost + heur > maxTotalCost)
	                    continue;
                    neighbor.TotalCost = totalCost;
                    neighbor.Previous = current;
	                if (neighbor == goal)
		                solutionCost = totalCost;
                    if (neighbor.Open)
                        continue;
                    neighbor.Open = true;
                    _openNodes.Enqueue(neighbor);
                }
            }

            foreach (var open in _openNodes) {
	            tl.X = Math.Min(open.Center.X, tl.X);
	            br.X = Math.Max(open.Center.X, br.X);
	            tl.Y = Math.Min(open.Center.Y, tl.Y);
	            br.Y = Math.Max(open.Center.Y, br.Y);
            }
            _openNodes.Clear();

            flooded += tl;
            flooded += br;
            
            flooded.ExpandToGrid(Spacing);

            _floodedRegion = flooded;

            Profiler.Pop();
            return solutionCost < float.MaxValue;
        }

		#endregion
		#endregion
	}
}
