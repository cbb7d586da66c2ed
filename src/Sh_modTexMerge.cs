/*
 * Serializable class with an exist flag, false by default, and an empty virtual boughtCheck that
 * subclasses may override.
 */
using UnityEngine;

[System.Serializable]
public class Sh_modTexMerge {
	public bool exist = false;
	public virtual void boughtCheck () {
	}
}
