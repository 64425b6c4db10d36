/*
 * Shows a "+score" label that rises and fades, then destroys its own object; Init, called on an
 * object with a Text component, starts the flight.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
public class ScoreCoinFly : MonoBehaviour
{
    Text m_txtScore;

    float m_flyTime = 0.8f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(int score)
    {
        m_txtScore = GetComponent<Text>();
        m_txtScore.text = "+" + score;
        StartCoroutine(StartFly());
    }

    IEnumerator StartFly()
    {
        float time = 0;

        Vector3 startPos = Vector3.zero;
        Vector3 endPos = new Vector3(0, 400, 0);
        // The speed is 400 / 0.8 = 500 units per second upward, added to whatever local position
        // the label already has.
        Vector3 speed = (endPos - startPos) / m_flyTime;

        // Alpha falls by 2.5 per second during the last 0.4 s, so a fully opaque label reaches
        // about zero when the flight ends.
        float colorASpeed = 1/(m_flyTime/2);

        while (time <m_flyTime)
        {
            transform.localPosition += Time.deltaTime * speed;
            time += Time.deltaTime;

            if (time > m_flyTime/2)
            {
                float a = m_txtScore.color.a - Time.deltaTime * colorASpeed;
                m_txtScore.color = new Color(m_txtScore.color.r,m_txtScore.color.g,m_txtScore.color.b, a);
            }
            yield return null;
        }



        Destroy(gameObject);
    }
}
