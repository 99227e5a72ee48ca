/*
 * Conversion helpers between decibels, semitones, BPM and their linear forms, plus the clip picker
 * used by ZAudio and debug logging gated by ZManager.Config.DebugMode. GetNextIndex keeps its
 * state in the asset's LastPlayed list, newest first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using UnityEngine;

namespace Selnevex
{
	//random utility calculation functions
	public static class ZUtils
	{
		private const float TWELFTHROOTOFTWO = 1.05946309436f;

		/// <summary>
		/// Each semitone multiplies the pitch by the twelfth root of two, so 12 gives 2.0 and -12
		/// gives 0.5. The result is clamped to 0..4.
		/// </summary>
		public static float SemitoneToPitch(float tone)
		{
			float pitch = Mathf.Pow(TWELFTHROOTOFTWO, tone);
			return Mathf.Clamp(pitch, 0, 4);
		}

		public static float PitchToSemitone(float pitch)
		{
			return Mathf.Log(pitch, TWELFTHROOTOFTWO);
		}

		/// <summary>
		/// -20 dB gives 0.1 and 0 dB gives 1. -80 dB or lower is silence, and positive values are
		/// capped at 1.
		/// </summary>
		public static float DecibelToLinear(float dB)
		{
			return (dB > -80) ? Mathf.Clamp01(Mathf.Pow(10f, dB / 20f)) : 0;
		}

		public static float LinearToDecibel(float linear)
		{
			return (linear > 0) ? Mathf.Clamp(20f * Mathf.Log10(linear), -80f, 0f) : -80;
		}

		/// <summary>
		/// 120 BPM gives 0.5 s per beat; zero or negative BPM gives 0.
		/// </summary>
		public static float BpmToSeconds(float BPM)
		{
			if(BPM <= 0)
			{
				return 0;
			}
			return 60 / BPM;
		}


		/// <summary>
		/// An empty list returns -1, and a single clip returns 0 without touching the history.
		/// Sequence steps on from the last index and wraps: with 3 clips and last index 2, the next
		/// is 0. Random redraws until the pick is not in the first min(DontRepeatLast, count - 1)
		/// history entries: with 4 clips, DontRepeatLast 2 and history [3, 1], only 0 or 2 can come
		/// out.
		/// </summary>
		public static int GetNextIndex(ZAudio input)
		{
			var count = input.Items.Count;
			switch(count)
			{
				case 0:
				return -1;
				case 1:
				return 0;
			}
			int index = 0;

			if(input.LastPlayed == null)
				input.LastPlayed = new List<int>();

			if(input.LastPlayed.Count > 0) index = input.LastPlayed[0];

			switch(input.ClipMode)
			{
				case ZClipMode.Sequence:
					if(input.LastPlayed.Count > 0) index++;
					if(index == count)
					{
						index = 0;
					}
					break;

				case ZClipMode.Random:
					do
					{
						index = UnityEngine.Random.Range(0, count);
					}
					while(!LastPlayedCheck(index, input.LastPlayed, Mathf.Min(input.DontRepeatLast, count - 1)));
					break;

				case ZClipMode.Weighted:
					UnityEngine.Debug.Log("Audio ClipMode Weighted Not Yet Implemented.");
					break;

				default:
					UnityEngine.Debug.LogError(input.ClipMode.ToString() + " is invalid ClipMode!");
					return -1;
			}

			// The history is trimmed to max(DontRepeatLast, 1) entries, so Sequence keeps the one
			// entry it steps from.
			if(input.DontRepeatLast > 0 || input.ClipMode == ZClipMode.Sequence)
			{
				input.LastPlayed.Insert(0, index);
				int keep = Mathf.Max(input.DontRepeatLast, 1);
				for(var i = input.LastPlayed.Count; i > keep; i--)
				{
					input.LastPlayed.RemoveAt(i-1);
				}
			}
			return index;
		}
		private static bool LastPlayedCheck(int index, List<int> lastPlayed, int dontRepeatLast)
		{
			if(dontRepeatLast > 0)
			{
				for(var i = 0; i < lastPlayed.Count; i++)
				{
					if(i >= dontRepeatLast) return true;
					if(index == lastPlayed[i]) return false;
				}
				return true;
			}
			return true;
		}


		//Debug practice for logging & outputting method call stacks
		//on instances where object access returns null
		public static void RunNullStack(int stack = 2, string source = "ZObject")
		{
			if(ZManager.Config.DebugMode)
			{
				StackFrame frame = new StackTrace(true).GetFrame(stack);
				MethodBase method = frame.GetMethod();
				UnityEngine.Debug.Log(
					(
						"<color=teal>Called Play On Null " + source + " from "
						+ method.DeclaringType + "." + method.Name
						+ " : Line" + frame.GetFileLineNumber() + ", "
						+ frame.GetFileColumnNumber() + ".</color>"
					)
				);
			}
		}

		public static void NoClipMessage(string source)
		{
			if(ZManager.Config.DebugMode)
			{
				UnityEngine.Debug.Log("<color=teal>No Clips assigned on ZObject: " + source + "</color>");
			}
		}
	}
}
