using System;

/// <summary>
/// Reply that only carries the result code (1 = done).
/// </summary>
[Serializable]
public class ResponseData
{
    public int ret;
}
