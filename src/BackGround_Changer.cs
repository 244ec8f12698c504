using UnityEngine;
/// <summary>
/// Scrolls three background pieces leftward at the run speed and moves a piece that leaves the
/// screen to follow the rightmost one, keeping the strip seamless.
/// </summary>
public class BackGround_Changer : MonoBehaviour
{
    
    public Transform[] children;     // Массив задний фонов

    private int _left /* Индекс левой части за экраном */, _right = 2 /* Индекс правой части за экраном */;
    private Rigidbody2D[] rb2d /* Массив компонентов Rigidbody2D */;

    public float speed = 1;

    void Start()
    {
        rb2d = new Rigidbody2D[children.Length];
        for (int i = 0; i < children.Length; i++)   // хзнахождение компонентов Rigidbody2D
        {
            rb2d[i] = children[i].GetComponent<Rigidbody2D>() /* поиск для определенного объекта */; 
        }
        
    }

    void FixedUpdate()
    {
        for (int i = 0; i < children.Length; i++)
        {
            rb2d[i].velocity = new Vector2(-1 * /* обратное направленте обхекта по оси X */ GameManagerController.speed * speed /* Скорость смены спрайтов */, 0);
            // 13.25 is both the wrap threshold and the piece width; the wrapped piece is placed
            // exactly one width right of the current rightmost piece, so changing one value means
            // changing the other.
            if (rb2d[i].position.x < -13.25f /* смена спрайтов на заднем плане при достижении X = -13.25 */)
            {
                var tmp /* Переменная */ = children[_right].position;
                rb2d[i].position = new Vector2(tmp.x + 13.25f , rb2d[i].position.y);

                // The indices cycle 0..2 and assume exactly three children; with another count the
                // wrap picks the wrong piece or goes out of range.
                _left++;
                _right++;
                if (_left > 2)
                {
                    _left = 0;
                }
                if (_right > 2)
                {
                    _right = 0;
                }
            }
        }
    }
}
