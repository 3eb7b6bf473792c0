/*
 * Shows frames per second in a Text, averaged over windows just over one second long.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// вывод счетчика фпс на текстовый слой
/// </summary>
class FpsData : MonoBehaviour
{
    public Text        Fps;
    private int        _frameCount;
    private float    _dt;
    void Awake(){
        gameObject.SetActive(true);
    }

    void Update()
    {
        _frameCount++;
        _dt += Time.deltaTime;
        if (_dt > 1.0f)
        {
            // For example, 61 frames in 1.01 s rounds to 60.
            var fps = Mathf.RoundToInt(_frameCount / _dt);
            Fps.text = "fps:" + fps;
            _frameCount = 0;
            _dt = 0.0f;

            // Moving it to the last sibling draws it above its siblings.
            transform.SetAsLastSibling(); // display
        }
    }
}
