using System;

[Serializable]
public class EndlessPropGroupSpawner
{
}
