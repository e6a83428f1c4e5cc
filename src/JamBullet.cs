using UnityEngine;

//Компонент Rigidbody для объекта непременно(обязателен/ необходим) добавить 
[RequireComponent(typeof(Rigidbody))]
public class JamBullet : MonoBehaviour
{

    //При столкновении прикрепляем пулю к объекту, в который она попала
    void OnCollisionEnter(Collision collision)
    {
        // Once parented, the bullet follows the hit object's movement and is destroyed along with
        // it.
        transform.parent = collision.transform;
    }
}
