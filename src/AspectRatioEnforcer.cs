using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AspectRatioEnforcer : MonoBehaviour
{
    // Идеальные вертикальные рамки (как в вашей игре)
    private const float TargetAspect = 0.5625f;

    /// <summary>
    /// Cached screen size; Update recalculates the viewport only when it differs, so a rotation or
    /// a browser resize triggers exactly one recalculation.
    /// </summary>
    private Camera targetCamera;
    private int lastWidth = 0;
    private int lastHeight = 0;

    void Start()
    {
        targetCamera = GetComponent<Camera>();
        UpdateAspectRatio();
    }

    void Update()
    {
        // Если игрок поворнул телефон или изменил размер окна в браузере
        if (Screen.width != lastWidth || Screen.height != lastHeight)
        {
            UpdateAspectRatio();
        }
    }

    void UpdateAspectRatio()
    {
        lastWidth = Screen.width;
        lastHeight = Screen.height;

        float windowAspect = (float)Screen.width / Screen.height;
        float scaleHeight = windowAspect / TargetAspect;

        Rect rect = targetCamera.rect;

        // scaleHeight is the window aspect divided by 0.5625. At 1920x1080 it is 1.778/0.5625 =
        // 3.16, so the viewport is 0.316 wide with 0.342 side bars.
        if (scaleHeight >= 1.0f)
        {
            // Экран ШИРОКИЙ (ПК, планшет): рисуем черные стенки по бокам
            rect.width = 1.0f / scaleHeight;
            rect.height = 1.0f;
            rect.x = (1.0f - rect.width) / 2.0f;
            rect.y = 0;
        }
        else
        {
            // Экран ВЫТЯНУТЫЙ (экстремально узкий телефон): рисуем полоски сверху и снизу
            rect.width = 1.0f;
            // At 1080x2400 the aspect is 0.45 and 0.45/0.5625 = 0.8, so the viewport is 0.8 tall
            // with 0.1 bars above and below.
            rect.height = scaleHeight;
            rect.x = 0;
            rect.y = (1.0f - rect.height) / 2.0f;
        }

        targetCamera.rect = rect;
    }
}
