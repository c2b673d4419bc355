using System;
using System.Collections.Generic;

namespace com.quadazo.apptoolkit.shared.util
{
	/// <summary>
	/// Sequence a is the original and b the changed one; results are cached and assume neither list
	/// changes afterwards.
	/// </summary>
	public sealed class SequenceMatcher<T> {
		private IList<T> a;
		private IList<T> b;
		/// <summary>
		/// Maps each element of b to its ascending positions, which lets findLongestMatch stop
		/// early once past bhi.
		/// </summary>
		private Dictionary<T, List<int>> b2j = new Dictionary<T, List<int>>();
		private List<Match> matchingBlocks = null;
		private List<Operation> operations = null;

		private static readonly Comparison<Match> MATCH_COMPARATOR =
	            (c, d) => {
	                int e;
	                e = c.indexA.CompareTo(d.indexA);
	                if (e != 0) {
	                    return e;
	                }
	                e = c.indexB.CompareTo(d.indexB);
	                if (e != 0) {
	                    return e;
	                }
	                e = c.length.CompareTo(d.length);
	                if (e != 0) {
	                    return e;
	                }
	                return 0;
	            };

		public sealed class Match {
			internal int indexA;
			internal int indexB;
			internal int length;

			public Match(int a, int b, int size) {
				indexA = a;
				indexB = b;
				length = size;
			}

			public int a { get { return indexA; } }
			public int b { get { return indexB; } }
			public int size { get { return length; } }
		}

		public Match findLongestMatch(int alo, int ahi, int blo, int bhi) {

	        int besti = alo, bestj = blo, bestsize = 0;

	        // j2len[j] holds the length of the match ending at a[i-1] and b[j], so a match at b[j]
	        // extends j2len[j-1] by one.
	        Dictionary<int, int> j2len = new Dictionary<int, int>();

	        for (int i = alo; i < ahi; ++i) {
	            Dictionary<int, int> newj2len = new Dictionary<int, int>();

	            List<int> b_occurrences;
	            b2j.TryGetValue(a[i], out b_occurrences);
	            if (b_occurrences == null) {
	                b_occurrences = new List<int>();
	            }

	            foreach (int j in b_occurrences) {
	                if (j < blo) {
	                    continue;
	                }
	                if (j >= bhi) {
	                    break;
	                }

	                int k;
	                int prevBest;
	                if (j2len.TryGetValue(j - 1, out prevBest)) {
	                    k = prevBest + 1;
	                } else {
	                    k = 1;
	                }
	                newj2len[j] = k;

	                // Strict comparison keeps the earliest longest match in a, and within that the
	                // earliest in b.
	                if (k > bestsize) {
	                    besti = i - k + 1;
	                    bestj = j - k + 1;
	                    bestsize = k;
	                }
	            }

	            j2len = newj2len;
	        }

	        // Widens the best match over equal neighbours within the bounds, in both directions.
	        while (besti > alo && bestj > blo && EqualityComparer<T>.Default.Equals(a[besti - 1], b[bestj - 1])) {
	            besti--;
	            bestj--;
	            bestsize++;
	        }

	        while (besti + bestsize < ahi && bestj + bestsize < bhi && EqualityComparer<T>.Default.Equals(a[besti + bestsize], b[bestj + bestsize])) {
	            bestsize++;
	        }

	        return new Match(besti, bestj, bestsize);
	    }

		/// <summary>
		/// Returns a list of matching blocks. Each block is made with three numbers.
		/// First index is the index of the first element that matched in array A.
		/// Second, the index of the matching element in array B. Third number is the
		/// length of the matching sequence. The last block will always be (i, j, 0)
		/// where i and j are the last indexes in A and B. This is so the operations
		/// list can examine the rest of the list and deduce changes at the end of the
		/// two arrays
		/// </summary>
		public List<Match> getMatchingBlocks() {
			if (matchingBlocks != null) {
				return matchingBlocks;
			}
			int la = a.Count, lb = b.Count;

	        // Used as a stack; blocks come out of order, so they are sorted afterwards.
	        List<MatchQueueEntry> queue = new List<MatchQueueEntry>();
	        queue.Add(new MatchQueueEntry(0, la, 0, lb));

	        List<Match> matched_blocks = new List<Match>();
	        while (queue.Count > 0) {
	            MatchQueueEntry entry = queue[queue.Count - 1];
	            queue.RemoveAt(queue.Count - 1);
	            int alo = entry.alo, ahi = entry.ahi, blo = entry.blo, bhi = entry.bhi;

	            Match match = findLongestMatch(alo, ahi, blo, bhi);
	            int mi = match.indexA, mj = match.indexB, mk = match.length;
	            if (mk > 0) {
	                matched_blocks.Add(match);
	                // Only ranges non-empty on both sides can hold another match.
	                if (alo < mi && blo < mj) {
	                    queue.Add(new MatchQueueEntry(alo, mi, blo, mj));
	                }
	                if ((mi + mk) < ahi && (mj + mk) < bhi) {
	                    queue.Add(new MatchQueueEntry(mi + mk, ahi, mj + mk, bhi));
	                }
	            }
	        }

	        matched_blocks.Sort(MATCH_COMPARATOR);

	        // Merge consecutive matching blocks
	        int i = 0, j = 0, k = 0;
	        List<Match> matching_blocks = new List<Match>();
	        foreach (Match match in matched_blocks) {
	            int ia = match.indexA, jb = match.indexB, size = match.length;
	            // Adjacent blocks merge, e.g. (0,0,2) and (2,2,3) become (0,0,5).
	            if (i + k == ia && j + k == jb) {
	                k += size;
	            } else {
	                if (k > 0) {
	                    matching_blocks.Add(new Match(i, j, k));
	                }
	                i = ia;
	                j = jb;
	                k = size;
	            }
	        }

	        if (k > 0) {
	            matching_blocks.Add(new Match(i, j, k));
	        }
	        // Sentinel (la, lb, 0) lets getOperations report trailing changes after the last real
	        // block.
	        matching_blocks.Add(new Match(la, lb, 0));

	        matchingBlocks = matching_blocks;
	        return matching_blocks;
		}

		/// <summary>
		/// Constructs a new object using two arrays
		/// </summary>
		/// <param name="a">Original list</param>
		/// <param name="b">After-change list</param>
		public SequenceMatcher(IList<T> a, IList<T> b) {
			this.a = a;
			this.b = b;

			for (int i = 0; i < b.Count; ++i) {
				T el = b[i];

				if (!b2j.ContainsKey(el)) {
					b2j[el] = new List<int>();
				}

				b2j[el].Add(i);
			}
		}

		public sealed class Operation {
			// operation types
			public const int NONE = -1;
			public const int EQUAL = 0;
			public const int INSERT = 1;
			public const int DELETE = 2;
			public const int REPLACE = 3;

			internal int opType;
			internal int aLow;
			internal int aHigh;
			internal int bLow;
			internal int bHigh;

			public Operation(int type, int alo, int ahi, int blo, int bhi) {
				opType = type;
				aLow = alo;
				aHigh = ahi;
				bLow = blo;
				bHigh = bhi;
			}

			public int type {
				get { return opType; }
			}

			public int alo {
				get { return aLow; }
			}

			public int ahi {
				get { return aHigh; }
			}

			public int blo {
				get { return bLow; }
			}

			public int bhi {
				get { return bHigh; }
			}
		}

		/// <summary>
		/// Returns a list of operations that can be used to transform elements of A
		/// into elements of B
		/// </summary>
		public List<Operation> getOperations() {
			if (operations != null) {
				return operations;
			}
			operations = new List<Operation>();

			int i = 0, j = 0;
			// i and j mark the end of the previous matched block in a and b.
			foreach (Match m in getMatchingBlocks()) {
				int ai = m.indexA, bj = m.indexB, size = m.length;
				// detect if the two blocks have changed (one of them is non-empty)
				int changeType = Operation.NONE;
				if (i < ai && j < bj) {
					changeType = Operation.REPLACE;
				} else if (i < ai) {
					changeType = Operation.DELETE;
				} else if (j < bj) {
					changeType = Operation.INSERT;
				}
				if (changeType != Operation.NONE) {
					operations.Add(new Operation(changeType, i, ai, j, bj));
				}
				i = ai + size;
				j = bj + size;
				// Skips the zero-length sentinel so no empty EQUAL is emitted.
				if (size > 0) {
					operations.Add(new Operation(Operation.EQUAL, ai, i, bj, j));
				}
			}

			return operations;
		}

		private sealed class MatchQueueEntry {
			public int alo, ahi, blo, bhi;

			public MatchQueueEntry(int a, int b, int c, int d) {
				alo = a;
				ahi = b;
				blo = c;
				bhi = d;
			}
		}
	}
}
