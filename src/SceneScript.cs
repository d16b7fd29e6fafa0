/*
 * Holds an editable list of SceneItem entries for one scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneScript : MonoBehaviour {
    public List<SceneItem> sceneItemList = new List<SceneItem>();
}
