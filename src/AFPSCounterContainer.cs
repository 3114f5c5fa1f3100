/*
 * Adds an Advanced FPS Counter to the scene at start in Background mode and parents it under this
 * object. On request it switches the counter to Normal mode, turning on its FPS and device-info
 * readouts with auto scaling.
 */
using UnityEngine;


using CodeStage.AdvancedFPSCounter;
using UnityEngine.UI;

public class AFPSCounterContainer : MonoBehaviour {

	[Tooltip("Time interval between FPS record")]
	public float delayTime;
		
	public virtual void Start () {

		// Both branches run the same steps, so debug and release builds get the same hidden
		// background counter.
		if(Debug.isDebugBuild) {
			AFPSCounter.AddToScene(true);
			AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Background;
			AFPSCounter.Instance.transform.SetParent(transform);
		} else {
			AFPSCounter.AddToScene(true);
			AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Background;
			AFPSCounter.Instance.transform.SetParent(transform);
		}
	}
	
	public void toggleAFPSCounterVisibility() {
		// Only switches into Normal mode. When the counter is already Normal the call does
		// nothing, so repeated calls never hide it again.
		if(AFPSCounter.Instance.OperationMode != CodeStage.AdvancedFPSCounter.OperationMode.Normal) {
			AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Normal;
			
			AFPSCounter.Instance.fpsCounter.Render = true;
			AFPSCounter.Instance.fpsCounter.RenderAutoAdd = true;
			AFPSCounter.Instance.fpsCounter.RenderNewLine = true;
			
			AFPSCounter.Instance.deviceInfoCounter.Enabled = true;
			
			AFPSCounter.Instance.AutoScale = true;
			
			AFPSCounter.Instance.transform.SetParent(transform);
		}
	}
}
