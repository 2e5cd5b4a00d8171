/*
 * Stops the caller with a logged error and an exception when a required value is missing.
 */
using UnityEngine;
using System;

public static class Assert
{
	/// <summary>
	/// nullならエラーを出して止める（破棄済みのUnityEngine.Objectもnull扱い）
	/// </summary>
	public static void NonNull(object obj)
	{
		if (obj == null || (obj is UnityEngine.Object && (UnityEngine.Object)obj == null)) {
			Debug.LogError ("Assert.NonNull : null");
			throw new NullReferenceException ("Assert.NonNull");
		}
	}
}
