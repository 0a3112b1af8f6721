/*
 * Declares the modes for choosing among audio sub-items, and whether a sub-item is a clip or an
 * item.
 */
using UnityEngine;

public enum AudioPickSubItemMode
{
	Disabled,
	Random,
	RandomNotSameTwice,
	Sequence,
	SequenceWithRandomStart,
	AllSimultaneously,
	TwoSimultaneously,
	StartLoopSequenceWithFirst,
	RandomNotSameTwiceOddsEvens,
}
public enum AudioSubItemType
{
	Clip,
	Item
}
