/*
 * Compass directions as single-bit flags, so several combine in one value.
 */
using System;
using UnityEngine;

namespace JumpPointSearch {
	[Flags]
	public enum Direction {
		/// <summary>
		/// Cardinals N, E, S, W take bits 1 to 8 and diagonals NE, SE, SW, NW take 16 to 128.
		/// </summary>
		N = 0x01,
		S = 0x04,
		W = 0x08,
		E = 0x02,
		NW = 0x80,
		NE = 0x10,
		SW = 0x40,
		SE = 0x20
	}
}
