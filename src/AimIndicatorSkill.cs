/*
 * Places a skill target marker at weapon range along the aim direction around the player, tints it
 * white or red by whether a shot is possible, and lays trajectory dots on an arc from the player
 * to the target.
 */
using UnityEngine;

public class AimIndicatorSkill : AimIndicator
{
    public SpriteRenderer IndicatorSpriteRenderer;
    public Transform Wrapper;
    public GameObject[] TrajectoryDots;
    protected override void DrawIndicator()
    {
        // Position indicator along aim direction at weapon range
        Wrapper.transform.position = new Vector3(_direction.x * _weaponRange, 0.1f,
                                         _direction.y * _weaponRange) + LevelController.Instance.player.transform.position;

        var indicatorColor = IndicatorSpriteRenderer.color;

        if (_canShoot)
        {
            indicatorColor = new Color(1f, 1f, 1f, indicatorColor.a);
        }
        else
        {
            indicatorColor = new Color(1f, 0f, 0f, indicatorColor.a);
        }
            
        IndicatorSpriteRenderer.color = indicatorColor;

        // Draw trajectory dots 
        var startPos = new Vector3(LevelController.Instance.player.transform.position.x, 1f, LevelController.Instance.player.transform.position.z);
        // Only x and z of endPos are used below; the dot height comes from the sine arc, not from
        // this y value.
        var endPos = new Vector3(_direction.x * _weaponRange, 0.5f,
                                        _direction.y * _weaponRange) + LevelController.Instance.player.transform.position;;
        // The loop stops one short of the array, so the last dot is neither activated nor moved
        // here.
        for (var i = 0; i < TrajectoryDots.Length-1; i++)
        {
            TrajectoryDots[i].SetActive(true);
            // Progress runs 0.1, 0.2, and so on; with 10 dots, the 9 positioned ones cover 0.1 to
            // 0.9 of the way.
            var progress = 0.1f + 0.1f * i;
            float x = startPos.x + (endPos.x - startPos.x) * progress;
            // The 180 and /180 cancel out, leaving sin(progress·π): at 0.5 a dot sits 1.5 above
            // the start height of 1, at 2.5.
            float y = startPos.y + Mathf.Sin(180 * progress * Mathf.PI / 180) * 1.5f;
            float z = startPos.z + (endPos.z - startPos.z) * progress;
            var pos = new Vector3(x, y, z);
            TrajectoryDots[i].transform.position = pos;
        }
    }

    protected override void SetAlpha(float value)
    {
        var c = IndicatorSpriteRenderer.color;
        c.a = value;
        IndicatorSpriteRenderer.color = c;
    }

    protected override float GetAlpha() => IndicatorSpriteRenderer.color.a;

    protected override void HideIndicator()
    {
        IndicatorSpriteRenderer.color = new Color(1f, 1f, 1f, 0f);
        // Every dot is deactivated here, including the last one, which the draw loop never
        // touches.
        foreach(var t in TrajectoryDots) t.SetActive(false);
    }
}
