-- The review step's part (a picture and spoken options): the guide opens each subject and reads the
-- options; a tapped option is the answer.
local SubmitAnswer = 2008 -- EEVENT_TYPE.EEVENT_SUBMIT_ANSWER: submits the picked option

function Init()
    WireOptions(function(picked, answer)
        CS.UnityFramework.BroadcastManager.Broadcast(SubmitAnswer)
    end)
end

function IntoScene()
    OpenGuide()
end
