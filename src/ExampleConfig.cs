/*
 * Clamps every spec's exampleInt to at least zero whenever the inspector validates this config.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ExampleConfig : ListConfig<ExampleSpecs, ExampleIds> {
	
	void OnValidate() {
		for (int i = 0; i < specs.Length; i++) {
			if (specs [i].exampleInt < 0)
				specs [i].exampleInt = 0;
		} 
	}
}
