using System;
using System.Collections.Generic;

namespace SOLDANO {
	/// <summary>
	/// Picks keys at random with probability proportional to their integer weight. The given
	/// dictionary is kept by reference, so Set and Remove change the caller's dictionary.
	/// </summary>
	public class WeightedRandomizer<T> {
		/// <summary>
		/// One generator shared by every instance and type argument.
		/// </summary>
		private static Random _random = new Random();
		private Dictionary<T, int> _weights;

		public WeightedRandomizer(Dictionary<T, int> weights) {
			_weights = weights;
		}

		public void Set(T item, int newWeight, bool overwrite = true) {
			if (_weights.ContainsKey(item) && overwrite == false) {
				return;
			}

			_weights[item] = newWeight;
		}

		public int GetWeight(T item) {
			if (_weights.ContainsKey(item)) {
				return _weights[item];
			}

			// -1 marks an absent item.
			return -1;
		}

		/// <summary>
		/// Returns the first match in dictionary enumeration order.
		/// </summary>
		public int GetWeight(Func<T, bool> condition) {
			foreach (var pair in _weights) {
				if (condition(pair.Key) == true) {
					return pair.Value;
				}
			}
			return -1;
		}

		public T Get(Func<T, bool> condition) {
			foreach (var pair in _weights) {
				if (condition(pair.Key) == true) {
					return pair.Key;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Requires at least one entry. Example: weights A=1, B=3 give max 4; a roll of 0 picks A
		/// and 1..3 pick B.
		/// </summary>
		public T TakeOne() {
			// Sort weights from smallest to largest
			List<KeyValuePair<T, int>> sorted = Sort(_weights);

			// Calculate max weight
			int max = 0;
			foreach (KeyValuePair<T, int> pair in _weights) {
				max += pair.Value;
			}
			// The upper bound is exclusive, so the roll lies in 0..max-1.
			var value = _random.Next(0, max);

			// Default result (to shut up the compiler)
			T result = sorted[sorted.Count - 1].Key;

			// Iterate through the sorted weights
			foreach (KeyValuePair<T, int> pair in sorted) {
				// The result has been found
				if (value < pair.Value) {
					result = pair.Key;
					break;
				}
				// There is still some distance to go
				value -= pair.Value;
			}
			return result;
		}

		/// <summary>
		/// Draws from a filtered copy, so the stored weights are untouched. Returns default(T) when
		/// nothing matches.
		/// </summary>
		public T TakeOne(Func<T, bool> condition) {
			var weights = new Dictionary<T, int>();
			foreach (var pair in _weights) {
				if (condition(pair.Key) == true) {
					weights[pair.Key] = pair.Value;
				}
			}
			if (weights.Count == 0) {
				return default(T);
			} else {
				// Create a weighted randomizer from the remaining options
				var randomizer = WeightedRandomizer.From(weights);
				// Take one object
				return randomizer.TakeOne();
			}
		}

		public void Map(Action<KeyValuePair<T, int>> mapFunc) {
			foreach (var pair in _weights) {
				mapFunc(pair);
			}
		}

		public bool Remove(T item) {
			if (item == null) {
				return false;
			}

			if (_weights.ContainsKey(item)) {
				_weights.Remove(item);
				return true;
			} else {
				return false;
			}
		}

		public void Remove(Func<T, bool> condition) {
			// Keys are collected first because removing from a dictionary while enumerating it
			// throws.
			var forRemoval = new List<T>();

			// Go through all items
			foreach (var pair in _weights) {
				// If the item satisifies the condition
				if (condition(pair.Key) == true) {
					// Save it for removal
					forRemoval.Add(pair.Key);
				}
			}

			// Remove all the marked items
			for (int i = 0; i < forRemoval.Count; i++) {
				_weights.Remove(forRemoval[i]);
			}
		}

		// helper function to sort weights
		private List<KeyValuePair<T, int>> Sort(Dictionary<T, int> weights) {
			// sort
			List<KeyValuePair<T, int>> list = new List<KeyValuePair<T, int>>(weights);
			list.Sort(delegate (KeyValuePair<T, int> firstPair, KeyValuePair<T, int> nextPair) {
				return firstPair.Value.CompareTo(nextPair.Value);
			});
			return list;
		}

		public Dictionary<T, int> Data() {
			// Returns a copy, so changes by the caller do not affect the stored weights.
			return new Dictionary<T, int>(_weights);
		}
	}

	public static class WeightedRandomizer {
		public static WeightedRandomizer<R> From<R>(Dictionary<R, int> spawnRate) {
			return new WeightedRandomizer<R>(spawnRate);
		}
	}
}
