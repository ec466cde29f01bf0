/*
 * Keeps a stack of back-key receivers so that Escape goes to the most recently registered one.
 * Receivers register when shown and unregister when removed. Update must be polled each frame for
 * the key press to be noticed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLDANO {
	public static class BackStack {
		public static Stack<BackKeyReceiver> receivers = new Stack<BackKeyReceiver>();

		public static void Register(BackKeyReceiver receiver) {
			receivers.Push(receiver);
		}

		public static void Update() {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				Trigger();
			}
		}

		private static void Trigger() {
			if (receivers.Count == 0) {
				return;
			}

			receivers.Peek().AndroidBackKey();
		}

		public static void Unregister(BackKeyReceiver receiver) {
			if (receivers.Count == 0) {
				return;
			}
			if (receivers.Peek() != receiver) {
				Debug.LogWarning("[BackStack] The unregistering receiver is not the top-most one.");

				var list = new List<BackKeyReceiver>();
				foreach (var elem in receivers) {
					if (elem != receiver) {
						list.Add(elem);
					}
				}
				// Enumerating a Stack yields the top first, so the list is reversed before
				// rebuilding. For example, with A,B,C and C on top, dropping B gives C,A, which
				// reverses to A,C and keeps C on top.
				list.Reverse();
				receivers = new Stack<BackKeyReceiver>(list);
			} else {
				receivers.Pop();
			}
		}
	}
}
