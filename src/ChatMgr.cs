using UnityEngine;
using System.Collections.Generic;

using FC.DS;

using PrivetorLab.Util;
using PrivetorLab.Core;


public class ChatContentItem
{
    public RecvContent recvContent;
    public int cardID = -1;
    public int index = -1;
}

public class ChatContentItemQueue
{
    public Queue<RecvContent> queue = new Queue<RecvContent>();


}
