/*
 * Holds static state for one election request: InitRequestData sets the request kind and number,
 * and ResetResponseData empties the period and clears the ranking list in place, keeping the same
 * list instance.
 */
using System.Collections.Generic;

public static class Election {
    public enum Request{
        History,
        Now,
        None
    };
    
    public static Request request = Request.None;
    
    public static string number = string.Empty;
    
    public static string period = string.Empty;
    
    public static List<MemberData> ranking = new List<MemberData>();
    
    public static void InitRequestData(Request request_, string number_) {
        request = request_;
        number = number_;
    }
    
    public static void ResetResponseData() {
        period = string.Empty;
        ranking.Clear (); 
    }
}
