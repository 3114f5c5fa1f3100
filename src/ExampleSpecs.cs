/*
 * Adds an inspector string and an int to the base list-item fields.
 */
using System;
using UnityEngine;

[Serializable]
public class ExampleSpecs : IListItem<ExampleIds> {

	[Tooltip("Example string can be assigned in inspector")]
	public string exampleString;
	
	public int exampleInt;
}
