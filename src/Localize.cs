using System;
using System.Linq.Expressions;
using UnityEngine;

/// <summary>
/// Gives the text shown for a key: the Messages member of that name. English is the one language.
/// </summary>
public class Localize : MonoBehaviour
{
    public static Localize Instance;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public string GetTextValue(string key)
    {
        System.Reflection.FieldInfo field = typeof(Messages).GetField(key);
        return field == null ? key : (string)field.GetValue(null);
    }

    public static string GetMemberName<T>(Expression<Func<T>> member)
    {
        return ((MemberExpression)member.Body).Member.Name;
    }
}
