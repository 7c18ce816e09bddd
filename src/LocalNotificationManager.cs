/*
 * An empty component; adding it to an object changes no behaviour.
 */
using UnityEngine;


public class LocalNotificationManager : MonoBehaviour {
}
