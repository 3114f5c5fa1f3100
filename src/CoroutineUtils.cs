/*
 * Supplies yield instructions for Unity coroutines in two groups. General holds readonly instances
 * built once when the class is first used; they wait in scaled game time and are handed out again
 * on every use, so yielding them allocates nothing. Realtime exposes properties that build a new
 * WaitForSecondsRealtime on each read; these count unscaled time, so they keep running while
 * Time.timeScale is 0.
 */
using UnityEngine;

public static class CoroutineUtils
{
    public static class General
    {
        /// <summary>
        /// These are shared across all coroutines. Their waits follow Time.timeScale, so at a
        /// timeScale of 0 they never finish.
        /// </summary>
        public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
        public static readonly WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();

        /// <summary>
        /// Names give milliseconds but the constructor takes seconds: WaitFor5000Ms is 5.0f
        /// seconds, and WaitFor2600Ms is 2.6f.
        /// </summary>
        public static readonly WaitForSeconds WaitFor5000Ms = new WaitForSeconds(5.0f);
        public static readonly WaitForSeconds WaitFor4000Ms = new WaitForSeconds(4.0f);
        public static readonly WaitForSeconds WaitFor3500Ms = new WaitForSeconds(3.5f);
        public static readonly WaitForSeconds WaitFor3000Ms = new WaitForSeconds(3.0f);
        public static readonly WaitForSeconds WaitFor2600Ms = new WaitForSeconds(2.6f);
        public static readonly WaitForSeconds WaitFor2500Ms = new WaitForSeconds(2.5f);
        public static readonly WaitForSeconds WaitFor2000Ms = new WaitForSeconds(2.0f);
        public static readonly WaitForSeconds WaitFor1900Ms = new WaitForSeconds(1.9f);
        public static readonly WaitForSeconds WaitFor1500Ms = new WaitForSeconds(1.5f);
        public static readonly WaitForSeconds WaitFor1200Ms = new WaitForSeconds(1.2f);
        public static readonly WaitForSeconds WaitFor1000Ms = new WaitForSeconds(1.0f);
        public static readonly WaitForSeconds WaitFor900Ms = new WaitForSeconds(0.9f);
        public static readonly WaitForSeconds WaitFor800Ms = new WaitForSeconds(0.8f);
        public static readonly WaitForSeconds WaitFor700Ms = new WaitForSeconds(0.7f);
        public static readonly WaitForSeconds WaitFor500Ms = new WaitForSeconds(0.5f);
        /// <summary>
        /// Declared before WaitFor300Ms; the order of readonly fields has no effect here because
        /// none depends on another.
        /// </summary>
        public static readonly WaitForSeconds WaitFor250Ms = new WaitForSeconds(0.25f);
        public static readonly WaitForSeconds WaitFor300Ms = new WaitForSeconds(0.3f);
        public static readonly WaitForSeconds WaitFor200Ms = new WaitForSeconds(0.2f);
        public static readonly WaitForSeconds WaitFor100Ms = new WaitForSeconds(0.1f);
        public static readonly WaitForSeconds WaitFor50Ms = new WaitForSeconds(0.05f);
        /// <summary>
        /// 0.01f seconds is shorter than a typical frame, so in practice this wait usually ends on
        /// the next frame it is checked.
        /// </summary>
        public static readonly WaitForSeconds WaitFor10Ms = new WaitForSeconds(0.01f);
    }

    public static class Realtime
    {
        /// <summary>
        /// Each getter returns a new object, so two coroutines waiting at the same time never share
        /// one instance; the cost is an allocation per read.
        /// </summary>
        public static WaitForSecondsRealtime WaitFor5000Ms { get { return new WaitForSecondsRealtime(5.0f); } }
        public static WaitForSecondsRealtime WaitFor4000Ms { get { return new WaitForSecondsRealtime(4.0f); } }
        public static WaitForSecondsRealtime WaitFor3000Ms { get { return new WaitForSecondsRealtime(3.0f); } }
        public static WaitForSecondsRealtime WaitFor2000Ms { get { return new WaitForSecondsRealtime(2.0f); } }
        public static WaitForSecondsRealtime WaitFor1500Ms { get { return new WaitForSecondsRealtime(1.5f); } }
        public static WaitForSecondsRealtime WaitFor1250Ms { get { return new WaitForSecondsRealtime(1.25f); } }
        public static WaitForSecondsRealtime WaitFor1000Ms { get { return new WaitForSecondsRealtime(1.0f); } }
        public static WaitForSecondsRealtime WaitFor500Ms { get { return new WaitForSecondsRealtime(0.5f); } }
        public static WaitForSecondsRealtime WaitFor300Ms { get { return new WaitForSecondsRealtime(0.3f); } }
        public static WaitForSecondsRealtime WaitFor200Ms { get { return new WaitForSecondsRealtime(0.2f); } }
        public static WaitForSecondsRealtime WaitFor150Ms { get { return new WaitForSecondsRealtime(0.15f); } }
        public static WaitForSecondsRealtime WaitFor100Ms { get { return new WaitForSecondsRealtime(0.1f); } }
        /// <summary>
        /// The shortest realtime step, at 0.05f seconds. Like the others, it is created fresh on
        /// each access.
        /// </summary>
        public static WaitForSecondsRealtime WaitFor50Ms { get { return new WaitForSecondsRealtime(0.05f); } }
    }
}
