// Stand-in for Unity's Component, Behaviour and MonoBehaviour (shortcuts, enabled, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] static GameObject constructing;
        internal GameObject go;
        internal bool awoken, started, enableCalled;

        protected Component() { go = constructing; }

        internal static Component Create(Type type, GameObject owner)
        {
            GameObject prev = constructing;
            constructing = owner;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.go = owner;
                return c;
            }
            finally { constructing = prev; }
        }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (go != null && !destroyed && go.activeInHierarchy) Life.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator e = Life.CallForEnumerator(this, methodName, value);
            return e == null ? null : Coroutines.Start(this, e, methodName);
        }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.method == methodName); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(this, c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.root == routine); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time); }
    }
}
