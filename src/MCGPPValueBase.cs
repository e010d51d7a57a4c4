/*
 * Base for a typed value kept encrypted in player prefs under a key: the constructor reads and
 * decrypts the stored string, the subclass parses it, and the setter writes it back whenever the
 * value changes.
 */
using System;

public abstract class MCGPPValueBase<T> where T : IComparable<T>
{
    public MCGPPValueBase(string key)
    {
        _key = key;
        GetValue();
    }

    /// <summary>
    /// Subclasses override this; without an override, every load yields default(T).
    /// </summary>
    protected virtual T onConvertValue(string val)
    {                
        return default(T);
    }

    private string _key = string.Empty;
    private T _value;
    public T Value
    {
        get
        {
            return _value;
        }
        set
        {
            var comp = _value;
            _value = value;
            // An equal value skips the encrypt, write and save steps.
            if (comp.CompareTo(_value) != 0)
            {
                updateKey();
            }
        }
    }

    private void updateKey()
    {
        var str = ToString();        
        QUARENEXPlayerPrefs.SetString(_key, EncryptionCipher.Encrypt(str));
        QUARENEXPlayerPrefs.Save();
    }

    public override string ToString()
    {
        return Value == null ? string.Empty : Value.ToString();        
    }

    private void GetValue()
    {
        var str = QUARENEXPlayerPrefs.GetString(_key,null);
        string valString = string.Empty;
        try
        {
            // If decryption throws, for example on a missing key, the text becomes empty, and the
            // subclass's parser decides the result.
            valString = EncryptionCipher.Decrypt(str);

        }
        catch
        {
            valString = string.Empty;
        }
        _value = onConvertValue(valString);
    }
}
