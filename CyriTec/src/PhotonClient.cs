/*
 * Extends the Photon LoadBalancing client over UDP with game-specific handling of server replies,
 * connection status and room events. Each override first runs the base handler and then acts on
 * the result. WebRpc replies are decoded in OnWebRpcResponse and passed to the job callbacks,
 * authentication errors are logged, and a SetProperties reply is reported as a finished save. A
 * disconnect by the server triggers a reconnect through the owning NetworkManager, and every
 * incoming event is forwarded to that manager's listeners. Callers subscribe through the
 * register/unregister pairs, which combine delegates with += and -=.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

public class PhotonClient : LoadBalancingClient
{
    /// <summary>
    /// Receives the job id returned by an "Add" web RPC.
    /// </summary>
    private Action<int> _jobCreatedCallback = null;
    public void registerJobCreatedCallback(Action<int> c) { _jobCreatedCallback += c; }
    public void unregisterJobCreatedCallback(Action<int> c) { _jobCreatedCallback -= c; }
    /// <summary>
    /// Receives the whole parameter dictionary of a "GetJobs" reply.
    /// </summary>
    private Action<Dictionary<string, object>> _jobViewRequestedCallback = null;
    public void registerJobViewRequestedCallback(Action<Dictionary<string, object>> c) { _jobViewRequestedCallback += c; }
    public void unregisterJobViewRequestedCallback(Action<Dictionary<string, object>> c) { _jobViewRequestedCallback -= c; }
    private Action _jobDeletedCallback = null;
    public void registerJobDeletedCallback(Action c) { _jobDeletedCallback += c; }
    public void unregisterJobDeletedCallback(Action c) { _jobDeletedCallback -= c; }
    private Action _saveFinishedCallback = null;
    public void registerSaveFinishedCallback(Action c) { _saveFinishedCallback += c; }
    public void unregisterSaveFinishedCallback(Action c) { _saveFinishedCallback -= c; }
	private Action _leftRoomCallback = null;
	public void registerLeftRoomCallback(Action c) { _leftRoomCallback += c; }
	public void unregisterLeftRoomCallback(Action c) { _leftRoomCallback -= c; }
	private Action _jobFinishedCallback = null;
	public void registerJobFinishedCallback(Action c) { _jobFinishedCallback += c; }
	public void unregisterJobFinishedCallback(Action c) { _jobFinishedCallback -= c; }

	/// <summary>
	/// Owner passed in the constructor; used to reconnect and to broadcast events.
	/// </summary>
	private NetworkManager _networkManager;

    public PhotonClient(NetworkManager manager) : base(ConnectionProtocol.Udp)
    {
        _networkManager = manager;
    }

    public override void OnOperationResponse(OperationResponse operationResponse)
    {
        // The base handling runs first, so the client's own state is updated before the
        // game-specific handling below.
        base.OnOperationResponse(operationResponse);

        // Responses that are not Ok are printed only when NetworkManager.printDebugMessages is
        // set.
        if (NetworkManager.printDebugMessages && operationResponse.ReturnCode != (int)ErrorCode.Ok)
        {
            Debug.LogWarning(operationResponse.ToStringFull());
        }
        switch (operationResponse.OperationCode)
        {
            case (byte)OperationCode.WebRpc:
                // Failed WebRpc responses are not passed on, so the job callbacks never see error
                // replies.
                if (operationResponse.ReturnCode == (int)ErrorCode.Ok)
                {
                    this.OnWebRpcResponse(new WebRpcResponse(operationResponse));
                }
                break;
            case (byte)OperationCode.Authenticate:
                if (operationResponse.ReturnCode == (int) ErrorCode.InvalidAuthentication)
                {
                    Debug.LogError("Authentication failed. Your AppId: " + this.AppId +
                                    ".\nMake sure to set the AppId in DemoGUI.cs by replacing \"<insert your app id here>\"." +
                                    "\nResponse: " + operationResponse.ToStringFull());
                }
                else if (operationResponse.ReturnCode == -2 || operationResponse.ReturnCode == -1)
                {
                    // Return codes -1 and -2 are reported as the server not handling the
                    // authenticate operation.
                    Debug.LogError("Authentication failed. You successfully connected but the server (" + this.MasterServerAddress +
                                    ") but it doesn't know the 'authenticate'. Check if it runs the Loadblancing server-logic." +
                                    "\nResponse: " + operationResponse.ToStringFull());
                }
                else if (operationResponse.ReturnCode == (int)ErrorCode.MaxCcuReached)
                {
                    Debug.LogError("We have reached the Max concurrent user limit for AppId: " + this.AppId);
                } 
                break;
			// Any SetProperties response, whatever its return code, is treated as the end of a
			// save.
			case (byte)OperationCode.SetProperties:
				 //When the save is done
				if(_saveFinishedCallback != null)
					_saveFinishedCallback();
					break;
		}

	}

    public override void OnStatusChanged(StatusCode statusCode)
    {
        base.OnStatusChanged(statusCode);
        switch (statusCode)
        {
            case StatusCode.Disconnect:
                // Only a Disconnect that arrives while the state is ConnectingToGameserver
                // triggers the left-room callback; other plain disconnects are not acted on here.
                if (this.State == ClientState.ConnectingToGameserver)
                {
                    if(this._leftRoomCallback != null)
                        _leftRoomCallback();
                }
                break;
            case StatusCode.DisconnectByServer:
                Debug.Log("We were disconnected by the Photon Server Network, trying to reconnect");
                // Reconnection is left to NetworkManager.connect rather than done on this client
                // directly.
                this._networkManager.connect();
                break;
        }
    }
    
    private void OnWebRpcResponse(WebRpcResponse response)
    {
        // A non-zero return code is logged and the reply is otherwise dropped.
        if (response.ReturnCode != 0)
        {
            Debug.Log(response.ToStringFull());
        }
        else
        {
            // Only replies from the "webhook_jobs.php" RPC that carry parameters are handled; the
            // "Type" entry selects the callback, and unknown types are ignored.
            if (response.Name == "webhook_jobs.php" && response.Parameters != null)
            {
                if ((string)response.Parameters["Type"] == "Add")
                {
                    // JobId is unboxed straight to int, so the reply must carry it as an int.
                    int jobId = (int) response.Parameters["JobId"];
                    this._jobCreatedCallback(jobId);
                }
                else if ((string)response.Parameters["Type"] == "GetJobs")
                {
                    var jobs = response.Parameters;
                    if (this._jobViewRequestedCallback != null)
                    {
                        this._jobViewRequestedCallback(jobs);
                    }
                }
                else if ((string)response.Parameters["Type"] == "Remove")
                {
                    if (this._jobDeletedCallback != null)
                        this._jobDeletedCallback();
                } else if ((string) response.Parameters["Type"] == "FinishedJob")
	            {
		            if(this._jobFinishedCallback != null)
				        this._jobFinishedCallback();
	            }
            }
        }
    }

    public override void OnEvent(EventData eventData)
    {
        base.OnEvent(eventData);

        byte key = eventData.Code;
        Dictionary<byte, object> parameters = eventData.Parameters;

        // Events are passed on as their code byte plus the raw parameter dictionary, and
        // NetworkManager decides who receives them.
        this._networkManager.notifyListeners(key, parameters);
    }
}
