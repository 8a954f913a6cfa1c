using UnityEngine;

public class NavTest : MonoBehaviour
{

    public GameObject target;

    public float speed = 10f;
    // Update is called once per frame
    void Update()
    {
        Vector3 lookDir = target.transform.position;
        transform.LookAt(lookDir);

        //最大45度加上弹道的2度
        float a = Mathf.Min(1, Vector3.Distance(transform.position, lookDir)) * 45;
        transform.rotation = transform.rotation * Quaternion.Euler(Mathf.Clamp(-a, -42, 42), 0f, 0f);
        // Moves forward speed units per second.
        transform.Translate(Vector3.forward * speed * Time.deltaTime);
    }
}
