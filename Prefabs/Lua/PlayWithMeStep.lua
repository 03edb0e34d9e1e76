-- Play with me (and Practice): the guide opens each subject; a tapped card is the pick and shows the
-- submit button, whose tap answers.
local StudyStart = 2031 -- ESetSubmitBtn.StudyStart: shows (true) the submit button

function Init()
    WireOptions(function(picked, answer)
        CS.UnityFramework.BroadcastManager.Broadcast(StudyStart, true)
    end)
end

function IntoScene()
    OpenGuide()
end
