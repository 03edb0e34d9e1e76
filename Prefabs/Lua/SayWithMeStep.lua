-- Say with me: the guide opens each card's recorder, and a graded card moves on.
function IntoScene()
    if self.CurSubject == 0 and self.guideStartAudioClip then
        self:OpenGuideStart()
    else
        self:OpenGuideTip(true)
    end
end

function Grade(grade)
    self:SwitchReady()
end
