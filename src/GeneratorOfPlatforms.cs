/*
 * Spawns an endless row of pooled platforms and puts food or traps on some of them. Update watches
 * the last platform taken from PoolManager. Once it has scrolled 0.375 units left of this
 * generator, the next one is placed 6.625 units to its right. That platform's PlatformScroller
 * bonus and trap anchors then decide where a hole, stone or food item is spawned and parented.
 */
using UnityEngine;

public class GeneratorOfPlatforms : MonoBehaviour {
    public GameObject[] platforms;
    private GameObject _prevObj;
    public GameObject[] goodEat;
    public GameObject badEat;
    public GameObject hole;
    public GameObject stone;
    
    private GameObject bonus;
    private GameObject trap;
    private Vector3 _temp = Vector3.zero;

    private void Start() {
        // The shared scroll speed starts at zero, so the first platform, spawned at the
        // generator's own position, stays still until something raises the speed.
        GameManagerController.speed = 0f;
        
        _prevObj = PoolManager.GetObject(platforms[Random.Range(0, platforms.Length)].name, transform.position);
    }

    private void Update() {
        if (transform.position.x - _prevObj.transform.position.x >= 0.375f) {
            _temp = _prevObj.transform.position;
            _temp = new Vector3(_temp.x + 6.625f, _temp.y, _temp.z);

            // Random.Range with ints excludes the top value, so i runs from 0 to 100. In 61 of the
            // 101 outcomes the platform is platforms[0]; the rest use a uniform pick that can also
            // land on index 0.
            var i = Random.Range(0, 101);

            if (0 <= i && i <= 60)
                _prevObj = PoolManager.GetObject(platforms[0].name, _temp);
            else
                _prevObj = PoolManager.GetObject(platforms[Random.Range(0, platforms.Length)].name, _temp);

            // Food pickups add 0.25 at a time and can pass the limit, so the speed is clamped
            // here, once per spawned platform.
            if (GameManagerController.speed > GameManagerController.maxSpeed)
                GameManagerController.speed = GameManagerController.maxSpeed;

            if (_prevObj != null) {
                bonus = _prevObj.GetComponent<PlatformScroller>().bonus;
                trap = _prevObj.GetComponent<PlatformScroller>().trap;
            }

            if (bonus != null && trap != null) {
                // j runs from 0 to 100 and splits into a trap for 0–20, good food for 21–40 and
                // bad food for 41–100.
                var j = Random.Range(0, 101);
                if (0 <= j && j <= 20)
                    GenerateTrap();
                else if (20 < j && j <= 40)
                    GenerateGoodEat();
                else if (j > 40)
                    GenerateBadEat();

                // Cleared so a later pass never decorates using anchors read from an earlier
                // platform.
                bonus = null;
                trap = null;
            }
        }
    }

    private void GenerateTrap(){
        var random = Random.Range(0, 2);

        if (random == 0){
            // Element 0 of GetComponentsInChildren is the anchor's own Transform, so the spawn
            // point is one of its children. Parenting makes the item scroll with the platform, and
            // lets PlatformScroller return it when it carries the trap tag.
            var trans = trap.GetComponentsInChildren<Transform>();
            var random2 = Random.Range(1, trans.Length);
            var bonusObj = PoolManager.GetObject(hole.name, trans[random2].position);
            
            if (bonusObj != null)
                bonusObj.transform.SetParent(trans[random2]);
        }
        else{
            var trans = trap.GetComponentsInChildren<Transform>();
            var random2 = Random.Range(1, trans.Length);
            var bonusObj = PoolManager.GetObject(stone.name, trans[random2].position);
            
            if (bonusObj != null)
                bonusObj.transform.SetParent(trans[random2]);
        }
    }
    
    private void GenerateGoodEat(){
        var trans = bonus.GetComponentsInChildren<Transform>();
        var random = Random.Range(1, trans.Length);
        var chance = Random.Range(0, 101);

        // A chance of 0–10 (11 of 101 outcomes) spawns goodEat[3], so the array needs at least
        // four entries.
        if (0 <= chance && chance <= 10){
            var bonusObj = PoolManager.GetObject(goodEat[3].name, trans[random].position);
            
            if (bonusObj != null)
                bonusObj.transform.SetParent(trans[random]);
        }
        else{
            // The exclusive top limits this pick to indices 0 through Length − 2. With four
            // entries that is 0–2, which leaves goodEat[3] to the branch above.
            var random2 = Random.Range(0, goodEat.Length - 1);
            var bonusObj = PoolManager.GetObject(goodEat[random2].name, trans[random].position);
            
            if (bonusObj != null)
                bonusObj.transform.SetParent(trans[random]);
        }
    }

    private void GenerateBadEat(){
        var trans = bonus.GetComponentsInChildren<Transform>();
        var random = Random.Range(1, trans.Length);
        var bonusObj = PoolManager.GetObject(badEat.name, trans[random].position);
        
        if (bonusObj != null)
            bonusObj.transform.SetParent(trans[random]);
    }
}
