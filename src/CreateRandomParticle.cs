/*
 * Spawns a burst of randomly chosen particle prefabs as children each time the object is enabled:
 * one at once, then one every m_timeSpan seconds until a random count is used up, each at a random
 * local position and scale.
 */
using System.Collections.Generic;
using UnityEngine;
public class CreateRandomParticle : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> Particles = new List<GameObject>();
    [SerializeField]
    private float m_offsetX = 700;
    [SerializeField]
    private float m_offsetY = 400;
    [SerializeField]
    private float m_offsetY_min = -200;
    [SerializeField]
    private int m_maxTime = 10;
    [SerializeField]
    private int m_minTime = 7;
    [SerializeField]
    private float m_timeSpan = 0.2f;

    private int m_time = 5;
    private float m_duration;

	// Use this for initialization
	void Start () {
	
	}
    void OnEnable()
    {
        if(m_maxTime<3)
            m_maxTime = 3;
        // Integer Range excludes its upper bound, so the count lies from m_minTime to m_maxTime -
        // 2; the defaults give 7 or 8.
        m_time = UnityEngine.Random.Range(m_minTime, m_maxTime - 1);
        m_duration = 0f;
        CreateNewRandomParticle();
        m_time--;
    }
	// Update is called once per frame
	void Update () {
	    if(m_time>0)
	    {
            m_duration += Time.deltaTime;
            if(m_duration > m_timeSpan)
            {
                m_duration = 0;
                CreateNewRandomParticle();
                m_time--;
            }
	    }
	}

    private void CreateNewRandomParticle()
    {
        if(null==Particles || Particles.Count == 0)
            return;
        GameObject go = Instantiate(Particles[UnityEngine.Random.Range(0, Particles.Count)], Vector3.zero, Quaternion.identity, transform) as GameObject;
        // Each particle is placed within plus or minus m_offsetX horizontally and between
        // m_offsetY_min and m_offsetY vertically, then scaled evenly by 1 to 2 in x and y with z
        // kept at 1.
        go.transform.localPosition = new Vector3(UnityEngine.Random.Range(-m_offsetX, m_offsetX), UnityEngine.Random.Range(m_offsetY_min, m_offsetY), 0);
        float fRandomScale = UnityEngine.Random.Range(1f, 2f);
        go.transform.localScale = new Vector3(fRandomScale, fRandomScale, 1);
    }
}
