/*
 * A Unity component holding only a show-UI flag, initially true.
 */
using UnityEngine;
using FC;
using FC.UI;
using FC.State;

public class DebugKey : MonoBehaviour
{
    bool bShowUI = true;
}
