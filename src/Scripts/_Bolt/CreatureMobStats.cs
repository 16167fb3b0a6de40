// Bolt-generated property object (plain C#): the MobStats object of ICreatureState; a change runs the callbacks on its path and its parent's.
using Bolt;

public class CreatureMobStats : NetworkObject
{
    int _Lvl;
    public int Lvl
    {
        get { return _Lvl; }
        set
        {
            if (_Lvl == value) return;
            _Lvl = value;
            Changed("Lvl");
        }
    }

    float _Damage;
    public float Damage
    {
        get { return _Damage; }
        set
        {
            if (_Damage == value) return;
            _Damage = value;
            Changed("Damage");
        }
    }

    int _Upgrade;
    public int Upgrade
    {
        get { return _Upgrade; }
        set
        {
            if (_Upgrade == value) return;
            _Upgrade = value;
            Changed("Upgrade");
        }
    }

    float _Size;
    public float Size
    {
        get { return _Size; }
        set
        {
            if (_Size == value) return;
            _Size = value;
            Changed("Size");
        }
    }
}
