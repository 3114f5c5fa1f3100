/*
 * Walks the agent to a stored sound position and scores 0.3 while one is stored. On arrival it
 * sets a wandering attention of 0.95 and clears the position.
 */
using UnityEngine;

public class ListenAIAction : AIAction {
    private Vector3? _soundSourcePosition;
    private WanderingAIAction _wanderingAIAction;

    void OnEnable()
    {
        _soundSourcePosition = null;
    }

    public override float EvaluateAction()
    {
        if (!_soundSourcePosition.HasValue)
        {
            return 0;
        }
        
        return 0.3f;
    }

    public override void ExecuteAction()
    {
        // Reads Value without a check, so this must only run while a position is stored, which the
        // nonzero score signals.
        _aiController.SetDestination(_soundSourcePosition.Value);

        if (_aiController.HasReachedDestination())
        {
            if (_wanderingAIAction)
            {
                _wanderingAIAction.SetAttention(0.95f);
            }
            _soundSourcePosition = null;
        }
    }

    protected override void InitAction()
    {
        _wanderingAIAction = GetComponent<WanderingAIAction>();
    }

    public void SetSoundSourcePosition(Vector3 soundSourcePosition) {
        _soundSourcePosition = soundSourcePosition;
    }

    public bool HasHeardSound() {
        return _soundSourcePosition.HasValue;
    }
}
