/*
 * Tracks one damageable piece of the map. takeDamage lowers HP and adds deaths to the shared
 * GameManager in proportion to the damage, and Update switches the material and particle rates
 * from alive to burning to dead.
 */
using UnityEngine;

public class Destroyable : MonoBehaviour {
    // Use this for initialization
    public int maxHP;
    public int HP;
    public float fireTime;
    private bool imOnFire;

    private MeshRenderer myMeshR;
    public ParticleSystem smoke;
    public ParticleSystem flames;
    public Material Alive;
    public Material OnFire;
    public Material Dead;

    public bool isAlive;

    public int population;

    private GameManager GM;

    void Start () {
        GameObject GC =  GameObject.FindWithTag ("GameController");
        GM = GC.GetComponent <GameManager>();
        myMeshR = GetComponent<MeshRenderer> ();
        myMeshR.material = Alive;
        HP = maxHP;
    }
    
    // Update is called once per frame
    void Update () {
        if (isAlive) {
            if (imOnFire) {
                // The flames grow with the damage taken; for example, population 100, maxHP 10 and
                // HP 4 give ceil(6*100/50)=12.
                flames.emissionRate = Mathf.CeilToInt((maxHP - HP) * population / 50f);
                smoke.emissionRate = 0;
            }
        } else {
            flames.emissionRate = 0;
            smoke.emissionRate = population / 100f;
        }

        // A piece that dies adds another population/2 deaths only once, because isAlive then turns
        // false. Burning starts once HP is below 99% of maxHP.
        if (isAlive && HP <= 0) {
            GM.numberDead += population / 2f;
            myMeshR.material = Dead;
            isAlive = false;
        } else if (isAlive && HP < (maxHP * 99f / 100f)) {
            myMeshR.material = OnFire;
            imOnFire = true;
        }
    }

    /// <summary>
    /// Adds population/2 times damage/maxHP, rounded up and at least 1, and on the killing hit
    /// counts only the HP that was left. For example, with population 100 and maxHP 10, 3 damage
    /// adds 15, and HP 2 taking 5 adds 10.
    /// </summary>
    public void takeDamage(int Damage) {
        if (isAlive) {
            int previousHP = HP;
            HP -= Damage;
            float deathsAdjustment = 0;
            if (HP >= 0) {
                deathsAdjustment = Mathf.CeilToInt(population / 2f * ((float) Damage / maxHP));
            } else {
                deathsAdjustment = Mathf.CeilToInt(population / 2f * ((float) previousHP / maxHP));
            }
            if (deathsAdjustment < 1) {
                deathsAdjustment = 1;
            }
            GM.numberDead += deathsAdjustment;
        }
    }
}
