/*
 * Drives the player character, which stays at x = 0 while the world scrolls. Each Update checks
 * the ground and detects a side hit that sets the shared dead flag; that hit launches the body
 * upward and adds a smaller bounce on landing. It also runs the fall sequence once HoleScript sets
 * dead2, handles touch jumps and feeds the animator. Jump and launch forces shrink as
 * degreeOfObesity rises.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class RaccoonController : MonoBehaviour {
    private Rigidbody2D rb2d;
    private Animator anim;

    public float force = 100;
    private bool onGround;
    public LayerMask whatIsGround;
    public float detectDistance = 0.2f;
    /// <summary>
    /// Set for 0.1 s after any takeoff so that ground rays still touching the platform don't mark
    /// the body as grounded again.
    /// </summary>
    private bool timer;
    /// <summary>
    /// isDead, isDead2 and isDeadInHole record that the launch, the landing bounce and the hole
    /// sequence have started, so each one runs only once.
    /// </summary>
    private bool isDead;
    private bool isDead2;
    private bool isDeadInHole;
    private AudioSource aus;
    public Transform sideChecker;
    public AudioClip falling;
    public AudioClip jumping;
    public AudioClip hit1;
    public AudioClip hit2;

    private void Start() {
        rb2d = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        aus = GetComponent<AudioSource>();
    }

    private void Update() {
        //Фиксирует котика, к примеру, когда фон перепрвляется выходит за пределы
        //анимация становится корректной
        if (!GameManagerController.dead2) {
            // Released once dead2 is set so that HoleScript can move the body to the hole's x.
            rb2d.velocity = new Vector2(0, rb2d.velocity.y);
            rb2d.position = new Vector2(0, rb2d.position.y);
        }

        //Проверяет Collider2d для того, чтобы не испоьзовать OnCollisionExit2D или OnCollisionEnter2D
        if (!timer) onGround = CheckGround();

        //Метод котика взлетает в воздух при столкновении с left interactive
        if (onGround && isDead && !isDead2 && !isDeadInHole) {
            isDead2 = true;
            onGround = false;

            timer = true;
            StartCoroutine(Timer(0.1f));

            rb2d.velocity = Vector2.zero;

            // With force 100 the bounce is 50, 60, 50 or 33.3 for obesity 0 to 3; any other value
            // applies no force.
            if (GameManagerController.degreeOfObesity == 0) rb2d.AddForce(Vector2.up * force / 2);
            else if (GameManagerController.degreeOfObesity == 1) rb2d.AddForce(Vector2.up * (force - force / 2.5f));

            else if (GameManagerController.degreeOfObesity == 2) rb2d.AddForce(Vector2.up * (force - force / 2));
            else if (GameManagerController.degreeOfObesity == 3) rb2d.AddForce(Vector2.up * (force - force * 2 / 3));

            if (CameraController.audioEnabled) {
                sideChecker.GetComponent<AudioSource>().clip = hit2;
                sideChecker.GetComponent<AudioSource>().Play();
            }
        }

        //Возвращает true, если котик врезался в left interactive
        if (!GameManagerController.dead && !GameManagerController.dead2) GameManagerController.dead = SideCheck();

        //Полет котика вверх, после столкновения в left interactive
        if (GameManagerController.dead && !isDead) {
            anim.SetBool("onDead", true);
            isDead = true;
            rb2d.velocity = Vector2.zero;

            // With force 100 the launch is 100, 80, 75 or 66.7 for obesity 0 to 3.
            if (GameManagerController.degreeOfObesity == 0) rb2d.AddForce(Vector2.up * force);
            else if (GameManagerController.degreeOfObesity == 1) rb2d.AddForce(Vector2.up * (force - force / 5));

            else if (GameManagerController.degreeOfObesity == 2) rb2d.AddForce(Vector2.up * (force - force / 4));
            else if (GameManagerController.degreeOfObesity == 3) rb2d.AddForce(Vector2.up * (force - force / 3));

            timer = true;

            onGround = false;

            StartCoroutine(Timer(0.1f));
        }

        //После того, как коник провалился в дырку
        //При ложении верхнего фона - котик возвращается в положение нормального игрока
        if (GameManagerController.dead2 && !isDeadInHole) {
            // The hole sequence starts from the shared flag on the next Update, not from
            // HoleScript directly.
            rb2d.velocity = Vector2.zero;

            isDeadInHole = true;
            anim.SetBool("DeadInHole", true);

            StartCoroutine(DeadInTheHole());
        }

        // Only a fresh first touch jumps, and only while grounded, alive and after
        // GameManagerController.begin is set.
        if (Input.touchCount > 0)
            if (Input.GetTouch(0).phase == TouchPhase.Began && onGround && !isDead &&
                !isDead2 && !isDeadInHole && GameManagerController.begin)
                //Проверка на то, вызвали ли мы Touch на UI элемент 
                if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    Jump();

        // Animations run at half the scroll speed, so speed 3 plays at 1.5x; when the world is
        // stopped they play at normal rate.
        if (GameManagerController.speed > 0) anim.speed = GameManagerController.speed / 2;
        else anim.speed = 1;

        anim.SetFloat("Speed", GameManagerController.speed);
        anim.SetFloat("vSpeed", rb2d.velocity.y);
        anim.SetBool("onGround", onGround);
        anim.SetFloat("State", GameManagerController.degreeOfObesity);
    }

    //Метод проверки ground с помощью raycast
    private bool CheckGround() {
        var hit = Physics2D.Raycast(transform.position, Vector2.down, detectDistance, whatIsGround);
        Debug.DrawRay(transform.position, Vector2.down * detectDistance, Color.black);

        // Two diagonal rays, three times as long as the downward one, let the body count as
        // grounded at platform edges. A hit from any of the three returns true.
        var hit2 = Physics2D.Raycast(transform.position, new Vector2(-0.5f, -0.5f), detectDistance * 3, whatIsGround);
        Debug.DrawRay(transform.position, new Vector2(-0.5f, -0.5f) * detectDistance * 3, Color.black);

        var hit3 = Physics2D.Raycast(transform.position, new Vector2(0.5f, -0.5f), detectDistance * 3, whatIsGround);
        Debug.DrawRay(transform.position, new Vector2(0.5f, -0.5f) * detectDistance * 3, Color.black);

        if (hit || hit2 || hit3) return true;

        return false;
    }

    //Таймер, для того, чтобы не срабатывал raycast при прыжке и приземлении на платформу
    private IEnumerator Timer(float t) {
        yield return new WaitForSeconds(t);
        timer = false;
    }

    //Прыжок
    private void Jump() {
        // Zeroing the velocity first makes the jump height independent of any fall in progress.
        // The forces match the launch, except that obesity 3 uses half force.
        rb2d.velocity = Vector2.zero;

        if (GameManagerController.degreeOfObesity == 0) rb2d.AddForce(Vector2.up * force);
        else if (GameManagerController.degreeOfObesity == 1) rb2d.AddForce(Vector2.up * (force - force / 5));

        else if (GameManagerController.degreeOfObesity == 2) rb2d.AddForce(Vector2.up * (force - force / 4));
        else if (GameManagerController.degreeOfObesity == 3) rb2d.AddForce(Vector2.up * (force - force / 2));

        onGround = false;

        timer = true;
        StartCoroutine(Timer(0.1f));

        if (CameraController.audioEnabled) {
            aus.clip = jumping;
            aus.Play();
        }
    }

    //Проверка Sides при столкновении с left interactive
    private bool SideCheck() {
        // The side checker overlaps the ground layer within 0.2 units; a hit plays hit1 before
        // reporting true.
        var temp = Physics2D.OverlapCircle(sideChecker.position, 0.2f, whatIsGround);

        if (temp == null) return false;

        if (CameraController.audioEnabled) {
            sideChecker.GetComponent<AudioSource>().clip = hit1;
            sideChecker.GetComponent<AudioSource>().Play();
        }

        return true;
    }

    //Игрок падает, в дырку
    private IEnumerator DeadInTheHole() {
        yield return new WaitForSeconds(0.9f);

        if (CameraController.audioEnabled) {
            aus.clip = falling;
            aus.Play();
        }

        yield return new WaitForSeconds(0.1f);
        // Turning the collider off lets the body drop through the platform. After 2 more seconds
        // gravity stops and the body is parked at (0, -3).
        rb2d.GetComponent<CapsuleCollider2D>().enabled = false;

        yield return new WaitForSeconds(2);
        rb2d.gravityScale = 0;
        rb2d.velocity = Vector2.zero;
        rb2d.position = new Vector2(0, -3f);
    }
}
